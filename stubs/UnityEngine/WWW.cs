// Stand-in for Unity's WWW and WWWForm: posts the form for real over HTTP or HTTPS (honouring http_proxy and https_proxy)
// without blocking the game thread. As on a device that was given a certificate to trust, SSL_CERT_FILE (OpenSSL's setting)
// names the certificates trusted instead of the system's; it is read here too, so a setting made in this process counts.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static HttpClient client;
		static readonly object clientLock = new object();
		static Task pending = Task.CompletedTask;

		/// <summary>The frame waits (up to 10 s) for a request in flight, so a response always lands within a frame of game time.</summary>
		internal static void Settle() { pending.Wait(TimeSpan.FromSeconds(10)); }

		volatile bool finished;
		bool reported;
		string status;
		string err;
		string body;

		public WWW(string url, WWWForm form)
		{
			lock (clientLock)
				client ??= new HttpClient(Handler()); // created on first use, so the settings made beforehand are honoured
			Engine.Log("web request: POST " + url);
			HttpClient c = client;
			var content = new FormUrlEncodedContent(form.fields);
			pending = Task.Run(async () =>
			{
				try
				{
					using HttpResponseMessage response = await c.PostAsync(url, content);
					body = await response.Content.ReadAsStringAsync();
					int code = (int)response.StatusCode;
					status = code.ToString();
					if (!response.IsSuccessStatusCode)
						err = (code + " " + response.ReasonPhrase).Trim();
				}
				catch (Exception e)
				{
					err = e.Message;
					status = e.Message;
					body = "";
				}
				finished = true;
			});
		}

		static SocketsHttpHandler Handler()
		{
			var handler = new SocketsHttpHandler();
			string certs = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
			if (certs != null)
			{
				var policy = new X509ChainPolicy { TrustMode = X509ChainTrustMode.CustomRootTrust, RevocationMode = X509RevocationMode.NoCheck };
				policy.CustomTrustStore.ImportFromPemFile(certs);
				handler.SslOptions.CertificateChainPolicy = policy;
			}
			return handler;
		}

		// The response is logged when the game thread first sees the request finished (the coroutine runner polls it each frame).
		public bool isDone
		{
			get
			{
				if (!finished)
					return false;
				if (!reported)
				{
					reported = true;
					Engine.Log("web response: " + status);
				}
				return true;
			}
		}

		public string error => isDone ? err : null;

		public string text => isDone ? body : "";

		public override bool keepWaiting => !isDone;

		public void Dispose() {}
	}
}
