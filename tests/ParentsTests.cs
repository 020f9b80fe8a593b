/*
 * Drives the parents' gate, the credits scene and the subscribe popup with scripted player
 * commands, then checks the active scene, opened URLs, stored prefs and a separate list server.
 * Gate tests index the directions table with the gate's own index, so they fit whichever swipe it
 * asks for. The newsletter test starts the list server process and shares its port with
 * Subscribers through a static field.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ParentsTests : PlayerTest
{
	/// <summary>
	/// The order must match the gate's index, since the prompt text is checked against
	/// directions[gate.index]; a wrong swipe is the next entry, e.g. index 3 (right) wraps to (3 +
	/// 1) % 4 = 0 (down).
	/// </summary>
	static readonly string[] directions = { "down", "left", "up", "right" };

	static forParents Gate() { return Find<forParents>("ParentsGate"); }

	static void Credits()
	{
		Start();
		// Loads the credits scene directly after start-up, without passing the gate; the 0.1 s
		// wait lets it start before the first command.
		Engine.LoadScene("CreditsScene");
		Run("wait 0.1");
	}

	[Fact]
	public void GateShowsTheAskedDirectionAndTheRightSwipeOpensTheCredits()
	{
		Start();
		Run("press ParentsButton", "show");
		forParents gate = Gate();
		Assert.True(gate.swipeObject.activeSelf);
		Assert.True(Logged(" \"Swipe " + directions[gate.index] + " with two fingers\""));
		Assert.False(gate.logoButton.enabled);
		Run("swipe2 " + directions[gate.index], "wait 0.1");
		Assert.Equal("CreditsScene", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void GateCancelsOnAWrongSwipeALiftedFingerOrKeysAndPassesOnA()
	{
		Start();
		// Four cancels: null becomes a two-finger swipe in a wrong direction, worked out once the
		// gate's index is known; a one-finger tap 1.1 s after opening; and the C and Escape keys.
		foreach (string[] cancel in new[] { null, new[] { "wait 1.1", "tap 100 100" }, new[] { "key C" }, new[] { "key Escape" } })
		{
			Run("press ParentsButton");
			forParents gate = Gate();
			Run(cancel ?? new[] { "swipe2 " + directions[(gate.index + 1) % directions.Length] });
			// Every cancel hides the swipe panel and all prompt texts and keeps the logo button
			// off; the button returns 1.1 s later and the intro stays loaded.
			Assert.False(gate.swipeObject.activeSelf);
			Assert.All(gate.texts, t => Assert.False(t.gameObject.activeSelf));
			Assert.False(gate.logoButton.enabled);
			Run("wait 1.1");
			Assert.True(gate.logoButton.enabled);
			Assert.Contains("Intro", SceneManager.GetActiveScene().name);
		}
		Run("press ParentsButton", "key A", "wait 0.1");
		Assert.Equal("CreditsScene", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ReopeningTheGateStopsTheTimersOfTheLastOne()
	{
		Start();
		// The first gate opens at 0 and is cancelled, the second opens at 0.5 s, and the checks
		// come at 1.2 s, past the first gate's 1.1 s re-enable; the button still being off, and
		// the tap 0.7 s into the new gate not closing it, show the old timers are stopped.
		Run("press ParentsButton", "key C", "wait 0.5", "press ParentsButton", "wait 0.7");
		Assert.False(Gate().logoButton.enabled);
		Run("tap 100 100");
		Assert.True(Gate().swipeObject.activeSelf);
	}

	[Fact]
	public void StoreLinkGateOpensTheLinkOnceAndEscapeWithTheGateClosedQuits()
	{
		Start();
		Run("press Logo", "key A");
		Assert.Equal(new[] { Find<ForParentsSettings>("ParentsSettings").moreLink }, Engine.OpenedUrls);
		Assert.False(Gate().swipeObject.activeSelf);
		Run("press SocSkillsApp", "key A");
		Assert.Single(Engine.OpenedUrls);
		Assert.False(Engine.QuitRequested);
		Run("key C", "key Escape");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void EachStoreGetsItsOwnLinksAndTheButtonsOpenThem()
	{
		// Two slots per store value: store*2 gets the rate link and store*2 + 1 the more-apps
		// link, e.g. value 2 fills slots 4 and 5.
		string[] seen = new string[6];
		foreach (DeviceSystem.storeEnum store in Enum.GetValues(typeof(DeviceSystem.storeEnum)))
		{
			Settings.store = store;
			Credits();
			Run("press Rate", "press MoreApps");
			ForParentsSettings settings = Find<ForParentsSettings>("ParentsSettings");
			Assert.Equal(new[] { settings.rateLink, settings.moreLink }, Engine.OpenedUrls);
			seen[(int)store * 2] = settings.rateLink;
			seen[(int)store * 2 + 1] = settings.moreLink;
		}
		// Six distinct entries means no link repeats across stores.
		Assert.Equal(6, new System.Collections.Generic.HashSet<string>(seen).Count);
		Assert.StartsWith("market://", seen[4]);
	}

	[Fact]
	public void MoreAppsToggleIsStoredAndShownOnTheNextVisit()
	{
		Credits();
		Run("press MoreAppsToggle", "show");
		Assert.Equal(1, PlayerPrefs.GetInt("moreAppsOFF"));
		Assert.True(Logged("  ui: MoreAppsToggle off"));
		Engine.LoadScene("CreditsScene");
		Run("wait 0.1");
		Assert.False(Find<Toggle>("MoreAppsToggle").isOn);
		Engine.LoadScene("intro");
		Run("wait 0.1");
		Assert.Null(GameObject.Find("SocSkillsApp"));
		Engine.LoadScene("CreditsScene");
		Run("wait 0.1", "press MoreAppsToggle");
		Assert.Equal(0, PlayerPrefs.GetInt("moreAppsOFF"));
	}

	[Fact]
	public void IdleScrollHintAfterFifteenSecondsUnlessClickedThenSlowsToAStop()
	{
		Credits();
		ScrollRect scroller = Find<ScrollRect>("Scroller");
		// Share pressed at 10 s restarts the idle count, so the scroller is still at 20 s; at
		// 25.04 s the hint scrolls at -90 to -100 while not at the bottom, turns to 45 to 50 by
		// 25.24 s and has stopped by 27.24 s.
		Run("wait 10", "press Share", "wait 10");
		Assert.Equal(0f, scroller.velocity.y);
		Run("wait 5.04");
		Assert.InRange(scroller.velocity.y, -100f, -90f);
		Assert.True(scroller.verticalNormalizedPosition > 0f);
		Run("wait 0.2");
		Assert.InRange(scroller.velocity.y, 45f, 50f);
		Run("wait 2");
		Assert.Equal(0f, scroller.velocity.y);
	}

	[Fact]
	public void BackPlaysItsEndAndLoadsTheIntroOnce()
	{
		foreach (string back in new[] { "press Back", "key Escape" })
		{
			Credits();
			Animator animator = Find<Animator>("Back");
			// The back action is sent twice; a single End trigger shows the second is ignored, and
			// the credits scene holds 0.3 s before the intro loads by 0.4 s.
			Run(back, back, "wait 0.3");
			Assert.Single(animator.triggerLog, "End");
			Assert.True(Find<AudioSource>("Back").isPlaying);
			Assert.Equal("CreditsScene", SceneManager.GetActiveScene().name);
			Run("wait 0.1");
			Assert.Contains("Intro", SceneManager.GetActiveScene().name);
		}
	}

	[Fact]
	public void LinksOpenAtOnceOrTryTheAppThenTheWeb()
	{
		Credits();
		// With block set, the link opens at once and the button stays disabled for up to 0.5 s
		// while the Blocker is on.
		Find<OpenURL>("Link").block = true;
		Run("press Link");
		Assert.Equal(new[] { "https://example.org/privacy" }, Engine.OpenedUrls);
		Assert.False(Find<Button>("Link").enabled);
		Assert.True(Find<ForParentsSettings>("ParentsSettings").Blocker.enabled);
		Run("wait 0.5");
		Assert.True(Find<Button>("Link").enabled);
		Engine.OpenedUrls.Clear();
		Run("press Twitter", "wait 0.6");
		Assert.Equal(2, Engine.OpenedUrls.Count);
		Assert.StartsWith("twitter://", Engine.OpenedUrls[0]);
		Assert.StartsWith("https://", Engine.OpenedUrls[1]);
		Engine.OpenedUrls.Clear();
		// A pause and resume during the wait leaves only the app link, with no web fallback.
		Run("press Instagram", "pause", "resume", "wait 0.6");
		Assert.Equal(new[] { "instagram://user?username=WelriVia" }, Engine.OpenedUrls);
	}

	[Fact]
	public void NewsletterChecksTheAddressAndTheListServerKeepsIt()
	{
		using IDisposable server = ListServer();
		Credits();
		Run("type Email abc", "press SignUp", "wait 0.1");
		Assert.True(GameObject.Find("WrongMail") != null);
		Assert.False(Logged("web request"));
		Run("type Email dog@example.org", "press SignUp", "wait 0.1");
		Assert.NotNull(GameObject.Find("Success"));
		Assert.True(Logged("web request: POST https://"));
		Assert.Equal("dog@example.org\n", Subscribers());
		Run("type Email a@b", "press SignUp", "wait 0.1");
		Assert.NotNull(GameObject.Find("Error"));
		Assert.Null(GameObject.Find("Success"));
		Assert.Equal("dog@example.org\n", Subscribers());
	}

	[Fact]
	public void SubscribePopupFadesInShowsTheFormAfterTheGateAndSkipsToTheIntro()
	{
		Start("Subscribe");
		Assert.Equal(1, PlayerPrefs.GetInt("popupdone"));
		Image fader = Find<Image>("Fader");
		// At 0.4 s the fader's alpha is between 0.4 and 0.7, and by 1.1 s the fader image is
		// disabled.
		Run("wait 0.4", "show");
		Assert.InRange(fader.color.a, 0.4f, 0.7f);
		Assert.True(Logged("Fader alpha 0."));
		Run("wait 0.7");
		Assert.False(fader.enabled);
		Run("key A");
		Assert.NotNull(GameObject.Find("SubscribeForm"));
		// Skip holds the popup scene for 0.8 s and loads the intro by 1.2 s; on a second start,
		// cancelling the gate with C also reaches the intro within 1.2 s.
		Run("press Skip", "wait 0.8");
		Assert.Equal("Subscribe", SceneManager.GetActiveScene().name);
		Run("wait 0.4");
		Assert.Contains("Intro", SceneManager.GetActiveScene().name);
		Start("Subscribe");
		Run("key C", "wait 1.2");
		Assert.Contains("Intro", SceneManager.GetActiveScene().name);
	}

	static int port;

	/// <summary>Starts the list server stand-in on a free port, points the standard proxy settings at it and trusts its certificate.</summary>
	static IDisposable ListServer()
	{
		// The child gets argument 0 and must print two lines: the port between the first and
		// second colon, e.g. 'port:50123' gives 50123, then 'certificate in ' followed by a file
		// path. ReadLine blocks until each line arrives.
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "ListServer.dll") + " 0") { RedirectStandardOutput = true };
		Process server = Process.Start(start);
		port = int.Parse(server.StandardOutput.ReadLine().Split(':')[1]);
		Environment.SetEnvironmentVariable("SSL_CERT_FILE", server.StandardOutput.ReadLine().Substring("certificate in ".Length));
		// Both proxy variables point at the server's plain-HTTP address, so the app's request
		// reaches it.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:" + port);
		return new Stopper(server);
	}

	sealed class Stopper : IDisposable
	{
		readonly Process process;
		public Stopper(Process process) { this.process = process; }
		public void Dispose() { process.Kill(); process.Dispose(); File.Delete(Environment.GetEnvironmentVariable("SSL_CERT_FILE")); }
	}

	static string Subscribers()
	{
		// UseProxy = false keeps this request off the proxy variables and sends it straight to the
		// server; .Result blocks until the body arrives.
		using var client = new HttpClient(new HttpClientHandler { UseProxy = false });
		return client.GetStringAsync("http://127.0.0.1:" + port + "/subscribers").Result;
	}
}
