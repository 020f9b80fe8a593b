// Stand-in for the newsletter list server: keeps the addresses posted to .../subscribe/post and lists them at /subscribers.
// Reached as a proxy: plain http, or https through CONNECT, served over TLS with a certificate for the asked host issued
// by a CA made at start, whose certificate is written to the printed file (name it in SSL_CERT_FILE to trust it).
// Usage: ListServer [port (default 8089, 0 = any free port)] [file to append kept addresses to]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

static class Program
{
	static readonly List<string> subscribers = new List<string>();
	static string storeFile;
	static X509Certificate2 ca;

	static async Task Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
		storeFile = args.Length > 1 ? args[1] : null;
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		port = ((IPEndPoint)listener.LocalEndpoint).Port;
		var caRequest = new CertificateRequest("CN=List server stand-in CA", ECDsa.Create(), HashAlgorithmName.SHA256);
		caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
		ca = caRequest.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
		string certFile = Path.Combine(Path.GetTempPath(), "listserver-" + port + ".pem");
		File.WriteAllText(certFile, ca.ExportCertificatePem());
		Console.WriteLine("listening on 127.0.0.1:" + port);
		Console.WriteLine("certificate in " + certFile);
		Console.Out.Flush();
		while (true)
		{
			TcpClient client = await listener.AcceptTcpClientAsync();
			_ = Task.Run(() => Handle(client));
		}
	}

	static async Task Handle(TcpClient client)
	{
		using (client)
		{
			try
			{
				Stream stream = client.GetStream();
				var reader = new StreamReader(stream, Encoding.ASCII); // url-encoded bodies are ASCII, so chars = bytes
				string requestLine = await reader.ReadLineAsync();
				if (requestLine != null && requestLine.StartsWith("CONNECT "))
				{
					// https: the tunnel is granted, then the request inside it is read over TLS.
					while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) {}
					await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
					var tls = new SslStream(stream);
					await tls.AuthenticateAsServerAsync(Certificate(requestLine.Split(' ')[1].Split(':')[0]));
					Console.WriteLine(requestLine);
					stream = tls;
					reader = new StreamReader(stream, Encoding.ASCII);
					requestLine = await reader.ReadLineAsync();
				}
				int length = 0;
				string line;
				while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
					if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
						length = int.Parse(line.Substring(15).Trim());
				char[] body = new char[length];
				if (length > 0)
					await reader.ReadBlockAsync(body, 0, length);
				var (code, text) = Answer(requestLine ?? "", new string(body));
				Console.WriteLine(requestLine + " -> " + code);
				string reason = code == 200 ? "OK" : code == 400 ? "Bad Request" : "Not Found";
				byte[] payload = Encoding.UTF8.GetBytes(text);
				string head = $"HTTP/1.1 {code} {reason}\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: {payload.Length}\r\nConnection: close\r\n\r\n";
				await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
				await stream.WriteAsync(payload);
				client.Client.Shutdown(SocketShutdown.Send);
			}
			catch (Exception e)
			{
				Console.WriteLine("connection failed: " + e.Message);
			}
		}
	}

	/// <summary>A certificate for the host, issued by the CA made at start.</summary>
	static X509Certificate2 Certificate(string host)
	{
		ECDsa key = ECDsa.Create();
		var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256);
		var names = new SubjectAlternativeNameBuilder();
		names.AddDnsName(host);
		request.CertificateExtensions.Add(names.Build());
		return request.Create(ca, DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1), Guid.NewGuid().ToByteArray()).CopyWithPrivateKey(key);
	}

	static (int, string) Answer(string requestLine, string body)
	{
		string[] parts = requestLine.Split(' ');
		if (parts.Length < 2)
			return (400, "bad request\n");
		string target = parts[1];
		if (!target.StartsWith("/") && Uri.TryCreate(target, UriKind.Absolute, out Uri uri))
			target = uri.AbsolutePath; // proxy form: POST http://host/path?query HTTP/1.1
		else if (target.Contains('?'))
			target = target.Substring(0, target.IndexOf('?'));
		if (parts[0] == "POST" && target.EndsWith("/subscribe/post"))
		{
			string email = ParseForm(body).GetValueOrDefault("EMAIL", "");
			if (!IsAddress(email))
				return (400, "invalid address\n");
			lock (subscribers)
			{
				subscribers.Add(email);
				if (storeFile != null)
					File.AppendAllText(storeFile, email + "\n");
			}
			return (200, "subscribed " + email + "\n");
		}
		if (parts[0] == "GET" && target == "/subscribers")
			lock (subscribers)
				return (200, string.Concat(subscribers.ConvertAll(s => s + "\n")));
		return (404, "not found\n");
	}

	static Dictionary<string, string> ParseForm(string body)
	{
		var form = new Dictionary<string, string>();
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
			form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		return form;
	}

	// name@domain.tld: one '@', non-empty local part, dotted domain with non-empty labels, tld of 2+ letters, no spaces.
	static bool IsAddress(string email)
	{
		string[] at = email.Split('@');
		if (at.Length != 2 || at[0].Length == 0 || email.Contains(' '))
			return false;
		string[] labels = at[1].Split('.');
		if (labels.Length < 2 || Array.Exists(labels, l => l.Length == 0))
			return false;
		string tld = labels[^1];
		return tld.Length >= 2 && Array.TrueForAll(tld.ToCharArray(), char.IsLetter);
	}
}
