/*
 * Tests of the network layer against a local Server that records each request's path, ordered
 * fields and headers. Server.ForceNext queues a status and response code for the next calls to a
 * path, used in the order queued. Server.Stop and Start simulate the backend going away, with
 * Constants.SERVER_URL set to the restarted address. Host.Frame and RunSeconds advance the game so
 * callbacks finish before checks. The tests cover signing, the start-up call sequence, login,
 * version and session failures, the connection listener, and analytics and backup reports.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BackendStandIn;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using TALNETRO;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

public class NetworkTests : GameTest
{
	private static NetworkCommunication Net
	{
		get { return NetworkCommunication.Instance; }
	}

	private static PopupView Popup
	{
		get { return ForegroundManager.Instance.popup; }
	}

	/// <summary>
	/// Counts every recorded request to the path since the server started, start-up calls included.
	/// </summary>
	private int Count(string path)
	{
		return Server.Requests.Count(r => r.Path == path);
	}

	[Fact]
	public void ACallSendsOrderedSignedFieldsAndReadsTheAnswer()
	{
		Load();
		bool ok = false;
		string kept = null;
		// Calls under a second apart over more than a second: both timestamp parities get signed.
		for (int i = 0; i < 3; i++)
		{
			// Three calls 550 ms apart span more than a second, so recorded X-Timestamp values
			// include both even and odd seconds.
			Thread.Sleep(550);
			Net.SubmitScore(120, "31", (s, d) => { ok = s; kept = d; });
			Host.Frame(2);
		}
		// Checked over all requests, so start-up calls count toward the two parities.
		Assert.Equal(2, Server.Requests.Select(r => long.Parse(r.Headers["X-Timestamp"]) % 2).Distinct().Count());
		var sent = Server.Last(BackendServer.SubmitScorePath);
		Credentials c = Server.Issued[0];
		// Field order is checked as well as values.
		Assert.Equal(new[] { "appId", "appToken", "fullversion", "gameId", "score", "progress" }, sent.Fields.Select(f => f.Key));
		Assert.Equal(new[] { c.AppId, c.AppToken, Constants.FULL_VERSION, ExclusiveConstants.MINIGAME_ID, "120", "31" }, sent.Fields.Select(f => f.Value));
		// For an even timestamp such as 1000, the digest is the SHA-256 of "1000" + url + body.
		// For an odd one, the timestamp goes last.
		foreach (var r in Server.Requests)
		{
			string t = r.Headers["X-Timestamp"], url = Server.Url + r.Path;
			// The secret decrypts to "" from its placeholder.
			Assert.Equal(CryptoSHAHashHelper.getHashSha256(long.Parse(t) % 2 == 0 ? t + url + r.Body : url + r.Body + t), r.Headers["X-Talnetro-Digest"]);
			Assert.Equal("1", r.Headers["X-Talnetro-Digest-Version"]);
			Assert.Equal("Mobile Talnetro-App " + Constants.OS, r.Headers["User-Agent"]);
		}
		Assert.True(ok);
		Assert.Equal("31", kept);
		NoScriptErrors();
	}

	[Fact]
	public void StartUpLogsInChecksTheVersionAndBundleThenOpensTheTutorial()
	{
		Load(tutorialDone: false);
		// Single also checks that start-up issued exactly one login.
		Credentials c = Server.Issued.Single();
		Assert.Equal(new[] { c.UserId, c.AccessToken, c.AppId, c.AppToken }, new[] { NetworkID.UserID, NetworkID.UserAccessToken, NetworkID.AppID, NetworkID.AppToken });
		var login = Server.Last(BackendServer.LoginPath);
		Assert.Equal(Host.DeviceUniqueIdentifier, login.Field("deviceId"));
		string secret = "SECRET_PREFIX_PLACEHOLDER" + Host.DeviceUniqueIdentifier + "SECRET_SUFFIX_PLACEHOLDER";
		// The login secret is the lowercase hex MD5 of the device id between the fixed prefix and
		// suffix.
		Assert.Equal(Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(secret))).ToLowerInvariant(), login.Field("secret"));
		// Start-up calls must come in exactly this order with nothing else sent.
		Assert.Equal(new[] { BackendServer.LoginPath, BackendServer.GetTalnetroAdsPath, BackendServer.CheckVersionPath, BackendServer.GetAssetBundlePath, BackendServer.AssetBundleLoadedPath }, Server.Requests.Select(r => r.Path));
		Assert.Equal(1, PlayerPrefs.GetInt("BigTimeBundleVersion"));
		Assert.False(ForegroundManager.Instance.loader.activeSelf);
		Assert.Equal(SCENE.MAIN, PlatformPanelManager.Instance.currentScene);
		Assert.Equal(PANEL.FIRST_TUTORIAL, PanelManager.Instance.type);
		Assert.Equal(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound, NotificationServices.enabledNotificationTypes);
		NoScriptErrors();
	}

	[Fact]
	public void RefusedLoginClearsTheUserAndSaysWhyWithoutGoingOn()
	{
		// A 412 with code 1 on login opens the email failure popup, clears the user id and stops
		// start-up before the version check.
		Server.ForceNext(BackendServer.LoginPath, 412, 1);
		Load();
		Assert.Equal(POPUP.EMAIL_FAIL, Popup.type);
		Assert.Equal(Constants.GetSpecialInfo("email_invalid").message, Popup.message.text);
		Assert.Equal("", NetworkID.UserID);
		Assert.Null(Server.Last(BackendServer.CheckVersionPath));
		Host.Click(Popup.buttons[0]);
		// A 200 whose response code is 6 still ends in a simple dialog rather than a normal login.
		Server.ForceNext(BackendServer.LoginPath, 200, 6);
		Net.Login();
		Host.Frame(2);
		Assert.Equal(POPUP.SIMPLE_DIALOG, Popup.type);
		Assert.True(Popup.gameObject.activeSelf);
		NoScriptErrors();
	}

	[Fact]
	public void BundleVersionPopupsContinueOrResetAndOpenTheStoreAndLoadedIsSentUntilItSucceeds()
	{
		// A newer app version on the server opens the optional update popup while the loader stays
		// up. The forced 412s make each loaded report fail.
		Server.AppVersion = "1.2.0";
		Server.ForceNext(BackendServer.AssetBundleLoadedPath, 412, 5);
		Load();
		Assert.Equal(POPUP.VERSION_AVAILABLE, Popup.type);
		Assert.True(ForegroundManager.Instance.loader.activeSelf);
		Assert.True(Host.Click(Popup.buttons[0]));
		Host.Frame(2);
		Assert.Equal(PANEL.GAME_SELECTION, PanelManager.Instance.type);
		// The failed loaded report leaves the stored flag at 0.
		Assert.Equal(0, PlayerPrefs.GetInt("BigTimeBundleLoaded"));
		// The next bundle step sends loaded again; once it succeeded, no more.
		Server.AppVersion = Constants.FULL_VERSION;
		Server.BundleVersion = 2;
		S.Scene.VersionCheckComplete(null);
		Host.Frame(3);
		S.Scene.VersionCheckComplete(null);
		Host.Frame(3);
		// The failed start-up report plus one successful resend gives 2. The third version step
		// sends none.
		Assert.Equal(2, Count(BackendServer.AssetBundleLoadedPath));
		Assert.Equal(2, PlayerPrefs.GetInt("BigTimeBundleVersion"));
		// A 200 with code 1 for the bundle opens a popup whose button 1 clears the app id and
		// opens one URL.
		Server.ForceNext(BackendServer.GetAssetBundlePath, 200, 1);
		S.Scene.VersionCheckComplete(null);
		Host.Frame(2);
		Host.Click(Popup.buttons[1]);
		Assert.Equal("", NetworkID.AppID);
		Assert.Single(Host.OpenedUrls);
		// A 412 with code 2 opens the required-update popup with one button, which opens a URL
		// again.
		Server.ForceNext(BackendServer.GetAssetBundlePath, 412, 2);
		S.Scene.VersionCheckComplete(null);
		Host.Frame(2);
		Assert.Equal(POPUP.VERSION_NEED, Popup.type);
		Assert.False(Popup.buttons[1].gameObject.activeSelf);
		Host.Click(Popup.buttons[0]);
		Assert.Equal(2, Host.OpenedUrls.Count);
		NoScriptErrors();
	}

	[Fact]
	public void TalnetroAdsAreAskedForByTheirIdsAndKept()
	{
		Server.Ads["7"] = "{\"id\":7}";
		Load();
		// The request lists the ad ids comma-separated, and the kept JSON holds the single ad the
		// server returned.
		Assert.Equal("3,7", Server.Last(BackendServer.GetTalnetroAdsPath).Field("talnetroAdIds"));
		Assert.Equal(7, (int)JArray.Parse(TalnetroAdsManager.Instance.talnetroAdsData).Single()["id"]);
		NoScriptErrors();
	}

	[Fact]
	public void ListenerChecksEveryTenSecondsOnMainAndMarksTheStripAfterAnOverruledFailure()
	{
		Load();
		var online = ForegroundManager.Instance.stripPanel.Online;
		// On the main scene, ten seconds give one connection check, and pausing sends one more at
		// once.
		Host.RunSeconds(10);
		Assert.Equal(1, Count(BackendServer.CheckConnectionPath));
		Host.Pause(true);
		Assert.Equal(2, Count(BackendServer.CheckConnectionPath));
		// Ticket text and font size set here decide where the lock icon is placed: -130 for
		// "1,250" at size 40.
		online.ticketSize.fontSize = 40;
		online.ticketSize.text = "1,250";
		Server.Stop();
		// The first failure comes while the last call had succeeded: overruled.
		Host.RunSeconds(10.5f);
		Assert.False(online.noConnectionAlert1.activeSelf);
		Host.RunSeconds(10);
		Assert.True(online.noConnectionAlert1.activeSelf && online.noConnectionAlert2.activeSelf && online.ticketLock.activeSelf);
		Assert.Equal(-130f, online.ticketLock.GetComponent<RectTransform>().anchoredPosition.x, 3);
		// Offline, each refused check is logged as a network error.
		Analytics.Events.Clear();
		online.ticketSize.text = new string('8', 20);
		// The accepted range allows for frame timing. Twenty characters push the lock to -330.
		Host.RunSeconds(5);
		Assert.InRange(Analytics.Events.Count(e => e.name == "NetworkCallErrors"), 8, 11);
		Assert.Equal(-330f, online.ticketLock.GetComponent<RectTransform>().anchoredPosition.x, 3);
		// After the server is back, a second is enough for the next check to clear the alerts.
		Constants.SERVER_URL = Server.Start();
		Host.RunSeconds(1);
		Assert.False(online.noConnectionAlert1.activeSelf || online.ticketLock.activeSelf);
		Assert.True(NetworkListener.Instance.AbleToConnectWithNetwork());
		// A device without network reaches nothing, though the server is up.
		Host.Reachability = NetworkReachability.NotReachable;
		// With no reachability, 21 s pass without a single request, yet the alerts still show.
		int sent = Server.Requests.Count;
		Host.RunSeconds(21);
		Assert.True(online.noConnectionAlert1.activeSelf && online.ticketLock.activeSelf);
		Assert.Equal(sent, Server.Requests.Count);
		Assert.False(NetworkListener.Instance.AbleToConnectWithNetwork());
		Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Off the main scene no checks are made.
		Host.Click(S.Buttons["Start"]);
		Assert.Equal(SCENE.GAME, PlatformPanelManager.Instance.currentScene);
		// In the game scene the listener sends no checks, so the count stays put.
		int before = Count(BackendServer.CheckConnectionPath);
		Host.RunSeconds(12);
		Assert.Equal(before, Count(BackendServer.CheckConnectionPath));
		NoScriptErrors();
	}

	[Fact]
	public void BlankedCredentialsAreReportedWithTheirCallerPathWhenACallSendsNull()
	{
		Load();
		// The app token is blanked in memory and the stored access token is deleted, so both are
		// empty when the call is sent.
		NetworkID.AppToken = "";
		NetworkID.DeleteID("BigTimeUserAccessToken");
		Assert.Equal("", NetworkID.UserAccessToken);
		Server.ForceNext(BackendServer.AddAppBonusCreditPath, 200, 0);
		Net.AddAppBonusCredit("null", "e1", 1, "c");
		Host.Frame(2);
		// One event per blank credential, access token first, each naming the network call and a
		// caller path that includes this test method.
		var events = Analytics.Events.Where(e => e.name.EndsWith("-EmptyNull")).ToList();
		Assert.Equal(new[] { "BigTimeUserAccessToken-EmptyNull", "BigTimeAppToken-EmptyNull" }, events.Select(e => e.name));
		Assert.All(events, e => Assert.Equal("ADD_APP_BONUS_CREDIT", e.data["NetworkCall"]));
		Assert.All(events, e => Assert.Contains(nameof(BlankedCredentialsAreReportedWithTheirCallerPathWhenACallSendsNull), (string)e.data["From_Function"]));
		// A credential set again is no longer reported.
		NetworkID.AppToken = "t";
		Analytics.Events.Clear();
		// Only the still-empty access token is reported once the app token has a value.
		NetworkID.RecordAnyIncorrectEmptyKey("X");
		Assert.Equal("BigTimeUserAccessToken-EmptyNull", Analytics.Events.Single().name);
		NoScriptErrors();
	}

	[Fact]
	public void BlankFieldsAreFlaggedAndUnexpectedAnswersAreBackedUpOnce()
	{
		Load();
		// A blank field is only logged, and the call is still sent.
		Net.AddAppBonusCredit("Juicy", "", 1, "c");
		Host.Frame(2);
		Assert.Contains(Host.Logs, l => l.Contains("ADD_APP_BONUS_CREDIT is sent with a blank field"));
		// Queued answers are used in order: 412 with code 12 for the first submit, then 503. The
		// backup answer is forced to 500.
		Server.ForceNext(BackendServer.SubmitScorePath, 412, 12);
		Server.ForceNext(BackendServer.SubmitScorePath, 503, 0);
		Server.ForceNext(BackendServer.BackupPath, 500, 0);
		Net.SubmitScore(1, "1", null);
		Host.Frame(3);
		Assert.Contains("|statusCode=412|responseCode=12|", Server.Last(BackendServer.BackupPath).Field("issue"));
		Net.SubmitScore(1, "1", null);
		Host.Frame(3);
		// The failing report itself is not reported.
		Assert.Equal(2, Count(BackendServer.BackupPath));
		string issue = Server.Last(BackendServer.BackupPath).Field("issue");
		// The issue text starts with the full request URL, and its status and response codes sit
		// between pipes.
		Assert.StartsWith(Server.Url + BackendServer.SubmitScorePath + "|", issue);
		Assert.Contains("|statusCode=503|", issue);
		NoScriptErrors();
	}

	[Fact]
	public void NoAnswerShowsTheNoInternetPopupWhoseCloseRetriesTheStepButQuietCallsJustFail()
	{
		Load();
		Server.Stop();
		bool? done = null;
		// With no server, a quiet call such as a score submit calls back false and shows no popup.
		Net.SubmitScore(1, "1", (s, d) => done = s);
		Host.Frame(2);
		Assert.False(done);
		Assert.False(Popup.gameObject.activeSelf);
		// The version check shows No Internet when it gets no answer.
		Net.CheckVersion();
		Host.Frame(2);
		Assert.True(Popup.gameObject.activeSelf);
		Assert.Equal(POPUP.NO_INTERNET, Popup.type);
		Constants.SERVER_URL = Server.Start();
		int before = Count(BackendServer.CheckVersionPath);
		// Closing the popup retries the version check exactly once.
		Host.Click(Popup.buttons[0]);
		Host.Frame(2);
		Assert.Equal(before + 1, Count(BackendServer.CheckVersionPath));
		NoScriptErrors();
	}

	[Fact]
	public void RefusedOrExpiredSessionsEndInTheLoginChoiceOrALogin()
	{
		// On the start-up scene an expired session restarts from the login, without a popup.
		Server.ForceNext(BackendServer.CheckVersionPath, 412, 10);
		Load();
		// A 412 with code 10 on the start-up version check logs in again, which makes a second
		// credentials issue, and start-up goes on to game selection.
		Assert.Equal(2, Server.Issued.Count);
		Assert.Equal(PANEL.GAME_SELECTION, PanelManager.Instance.type);
		Assert.False(Popup.gameObject.activeSelf);
		// Elsewhere the popup shows once; closing it resets the data and opens the login choice.
		Server.ForceNext(BackendServer.SubmitScorePath, 412, 40);
		Server.ForceNext(BackendServer.SubmitScorePath, 412, 40);
		// Both 412 code 40 answers are queued. The first opens the session-expired popup, and the
		// second, on the next submit, shows none.
		Net.SubmitScore(1, "1", null);
		Host.Frame(2);
		Assert.Equal(POPUP.SESSION_EXPIRED, Popup.type);
		// Closing the popup blanks the app token and opens the login choice.
		Assert.True(Host.Click(Popup.buttons[0]));
		Assert.Equal("", NetworkID.AppToken);
		Assert.Equal(PANEL.LOGIN_CHOICE, PanelManager.Instance.type);
		Net.SubmitScore(1, "1", null);
		Host.Frame(2);
		Assert.False(Popup.gameObject.activeSelf);
		Net.Login();
		Host.Frame(2);
		FB.IsLoggedIn = true;
		// A 401 logs out of Facebook, clears the user id and returns to the login choice.
		Server.ForceNext(BackendServer.SubmitScorePath, 401, 0);
		Net.SubmitScore(1, "1", null);
		Host.Frame(2);
		Assert.False(FB.IsLoggedIn);
		Assert.Equal("", NetworkID.UserID);
		Assert.Equal(PANEL.LOGIN_CHOICE, PanelManager.Instance.type);
		// On a login panel an expiry logs in again at once; a 200 with a negative code is a 412
		// with its absolute value.
		Server.ForceNext(BackendServer.SubmitScorePath, 200, -11);
		Net.SubmitScore(1, "1", null);
		Host.Frame(3);
		// Issues count the first login, the start-up re-login, Net.Login, and this immediate
		// re-login for a 200 with code -11.
		Assert.Equal(4, Server.Issued.Count);
		Assert.False(Popup.gameObject.activeSelf);
		NoScriptErrors();
	}
}
