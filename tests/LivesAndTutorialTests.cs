/*
 * Tests for lives, the refill timer label, popups, the rewarded-video offer and tutorial routing.
 * Each test loads the scene and acts through Host clicks, frames and timed runs, or calls the
 * managers directly. It then checks labels, PlayerPrefs and panel state, and ends with
 * NoScriptErrors. Lives persist in PlayerPrefs as "Lives" and "LifeTimestamp". StoreLives seeds
 * them before Load, and Relaunch shifts the saved timestamp so that time away is simulated without
 * waiting. Timer checks that depend on the real clock accept either of two adjacent second values.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using BackendStandIn;
using Newtonsoft.Json.Linq;
using TALNETRO;
using UnityEngine;
using Xunit;

public class LivesAndTutorialTests : GameTest
{
	/// <summary>
	/// Unit suffixes the timer label puts after the minute and second numbers, so "9" + Min + "59"
	/// + Sec is the exact label text for 9 minutes 59 seconds.
	/// </summary>
	private const string Min = "<size=60%>M</size> ", Sec = "<size=60%>S</size>";

	private static PopupView Popup
	{
		get { return ForegroundManager.Instance.popup; }
	}

	/// <summary>
	/// Lives and the start of their refill countdown as the game stores them, secondsAgo before now.
	/// </summary>
	private static void StoreLives(int lives, int secondsAgo)
	{
		PlayerPrefs.SetInt("Lives", lives);
		// Written with DateTimeOffset.ToString() in the current culture, the same form Relaunch
		// parses back with DateTimeOffset.Parse.
		PlayerPrefs.SetString("LifeTimestamp", DateTimeOffset.Now.AddSeconds(-secondsAgo).ToString());
	}

	[Fact]
	public void FirstRunHasFiveLivesAQuitLevelCountsDownAndAGainRefillsToFull()
	{
		Load();
		Assert.Equal(5, PlayerPrefs.GetInt("Lives"));
		Assert.Equal("5", S.LivesCount.text);
		Assert.Equal("FULL", S.LivesTimer.text);
		Play(1);
		Host.Click(S.Buttons["Pause"]);
		Host.Click(S.Buttons["Quit"]);
		// Quitting a started level costs one life (5 to 4) and starts the refill countdown just
		// under ten minutes.
		Assert.Equal("4", S.LivesCount.text);
		Assert.Equal("9" + Min + "59" + Sec, S.LivesTimer.text);
		// The countdown runs on the real clock.
		for (int i = 0; i < 30 && S.LivesTimer.text.StartsWith("9" + Min + "59"); i++)
		{
			// Sleeps in 50 ms steps for at most 30 tries (about 1.5 s), so the label must tick
			// from 59 to 58 seconds within that window.
			Thread.Sleep(50);
			Host.Frame();
		}
		Assert.Equal("9" + Min + "58" + Sec, S.LivesTimer.text);
		// One gain from 4 fills the lives, and the label goes back to FULL rather than showing a
		// countdown.
		LifeManager.Instance.GainLife();
		Assert.Equal("5", S.LivesCount.text);
		Assert.Equal("FULL", S.LivesTimer.text);
		NoScriptErrors();
	}

	/// <summary>
	/// The app comes back secondsAway later: the life timestamp the game saved is moved back by
	/// that time, and the scene loads again from the saved PlayerPrefs.
	/// </summary>
	private void Relaunch(int secondsAway)
	{
		// Edits the JSON prefs file the game saved, so the game must already have written
		// Host.PrefsFile. The write comes before Host.Reset and Load so the next load sees the
		// shifted timestamp.
		JObject saved = JObject.Parse(File.ReadAllText(Host.PrefsFile));
		saved["LifeTimestamp"] = DateTimeOffset.Parse((string)saved["LifeTimestamp"]).AddSeconds(-secondsAway).ToString();
		File.WriteAllText(Host.PrefsFile, saved.ToString());
		Host.Reset();
		Load(startUp: false);
	}

	[Fact]
	public void TimeAwayRefillsWholeLivesCarriesTheRestAndLivesStayWithinZeroToFive()
	{
		// A fresh file per run keeps Relaunch from reading another test's saved lives.
		Host.PrefsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		Load(startUp: false);
		// Three losses from five leave 2 lives and start the countdown.
		for (int i = 0; i < 3; i++)
			LifeManager.Instance.LoseLife();
		// 1250 s away is two 600 s refills plus 50 s. Lives go from 2 to 4, and about 550 s
		// remain, shown as 9 M 09 S or 9 M 08 S as the clock moves.
		Relaunch(1250);
		Assert.Equal("4", S.LivesCount.text);
		// 50 s already count toward the next life; the label runs on the real clock.
		Assert.Contains(S.LivesTimer.text, new[] { "9" + Min + "09" + Sec, "9" + Min + "08" + Sec });
		LifeManager.Instance.LoseLife();
		LifeManager.Instance.LoseLife();
		// Two more losses leave 2 lives. The carried 50 s plus 1720 s makes 1770 s, which is two
		// refills plus 570 s. That gives 4 lives with 30 s left, and the label drops the minute
		// part when it is zero.
		Relaunch(1720);
		Assert.Equal("4", S.LivesCount.text);
		Assert.Contains(S.LivesTimer.text, new[] { "29" + Sec, "28" + Sec });
		// Five losses from 4 stop at 0, and six gains stop at 5.
		for (int i = 0; i < 5; i++)
			LifeManager.Instance.LoseLife();
		Assert.Equal(0, LifeManager.Instance.Lives);
		for (int i = 0; i < 6; i++)
			LifeManager.Instance.GainLife();
		Assert.Equal(5, PlayerPrefs.GetInt("Lives"));
		Assert.Equal("FULL", S.LivesTimer.text);
		// A countdown saved under one language and region carries on under another.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		LifeManager.Instance.LoseLife();
		CultureInfo.CurrentCulture = new CultureInfo("en-US");
		Host.Reset();
		Load(startUp: false);
		// Restored after Load so the reload itself reads the saved timestamp under en-US.
		CultureInfo.CurrentCulture = culture;
		Assert.Equal("4", S.LivesCount.text);
		Assert.Contains(S.LivesTimer.text, new[] { "9" + Min + "59" + Sec, "9" + Min + "58" + Sec });
		NoScriptErrors();
	}

	[Fact]
	public void PopupsShowTheirTextsAndAButtonClosesItAndCallsItsCallback()
	{
		Load(startUp: false);
		string got = null;
		// The callback receives the popup type's name as a string, as the later checks show for
		// button 1 here and button 0 on the other popups.
		ForegroundManager.Instance.OpenPopup2Btn(POPUP.SIMPLE_DIALOG, "Sure?", "Quit", "Yes", "No", null, t => got = t);
		Assert.Equal(new[] { "Quit", "Sure?", "Yes", "No" }, new[] { Popup.title.text, Popup.message.text, Popup.buttonLabels[0].text, Popup.buttonLabels[1].text });
		Host.Click(Popup.buttons[1]);
		Assert.False(Popup.gameObject.activeSelf);
		Assert.Equal("SIMPLE_DIALOG", got);
		// The long 1500 is shown with a thousands separator, and a one-button popup hides button
		// 1.
		ForegroundManager.Instance.OpenPopupSpecial(POPUP.TICKET_EARNED, Constants.GetSpecialInfo("watched_video"), new long[] { 1500 }, null, t => got = t);
		Assert.Equal(new[] { "Tickets Earned", "You earned 1,500 tickets!", "Collect" }, new[] { Popup.title.text, Popup.message.text, Popup.buttonLabels[0].text });
		Assert.False(Popup.buttons[1].gameObject.activeSelf);
		Host.Click(Popup.buttons[0]);
		Assert.Equal("TICKET_EARNED", got);
		ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_email_used_by_facebook"), null, null, null);
		Assert.Equal("This email is already used by a Facebook login. Please log in with Facebook.", Popup.message.text);
		ForegroundManager.Instance.OpenPopup1Btn(POPUP.NO_INTERNET, "Offline", "Oops", "OK", t => got = t);
		Assert.Equal(new[] { "Oops", "Offline", "OK" }, new[] { Popup.title.text, Popup.message.text, Popup.buttonLabels[0].text });
		Host.Click(Popup.buttons[0]);
		Assert.Equal("NO_INTERNET", got);
		NoScriptErrors();
	}

	[Fact]
	public void WithNoLivesAWatchedVideoGivesALifeAndStartsTheTappedLevel()
	{
		// Stored before Load so the scene starts with no lives, which makes tapping a level offer
		// the video.
		StoreLives(0, 0);
		Load();
		S.Map.GetLevel(1).OnClick();
		Assert.Equal("Watch a short video for another life?", Popup.message.text);
		Host.Click(Popup.buttons[0]);
		// A frame lets the ad foreground open after the popup closes.
		Host.Frame();
		Assert.True(ForegroundManager.Instance.adForeground.gameObject.activeSelf);
		Assert.True(RewardedVideoAd.Playing);
		// Lets the video finish. The reward then adds one life, starts the tapped level and sends
		// the bonus-credit request.
		Host.RunSeconds(1.5f);
		Assert.False(ForegroundManager.Instance.adForeground.gameObject.activeSelf);
		Assert.Equal("1", S.LivesCount.text);
		Assert.True(S.Juicy.Game.activeSelf);
		Assert.Equal(1, S.Juicy.CurrentLevel);
		Assert.NotNull(Server.Last(BackendServer.AddAppBonusCreditPath));
		NoScriptErrors();
	}

	[Fact]
	public void DecliningTheVideoOrBeingOfflineReturnsToTheMapAndFullLivesNeedNoVideo()
	{
		StoreLives(1, 0);
		Load();
		Play(1);
		// Matching until the moves run out loses the level and spends the only stored life.
		for (int i = 0; i < 25; i++)
			S.Level.Match(Target.BLUE, 1);
		// The lost level's score submit lands first.
		Host.Frame(2);
		// With no lives left, Retry offers the video instead of leaving the map hidden for play,
		// and button 1 declines it.
		Host.Click(S.Buttons["Retry"]);
		Assert.False(S.Juicy.Map.activeSelf);
		Host.Click(Popup.buttons[1]);
		Assert.True(S.Juicy.Map.activeSelf);

		// With no network and no server, the pause and resume probes below mark the game offline.
		Host.Reachability = NetworkReachability.NotReachable;
		Server.Stop();
		// The listener forgives one failed probe after a successful call; the second one counts.
		Host.Pause(true);
		Host.Pause(false);
		Host.Frame();
		S.Map.GetLevel(1).OnClick();
		// Accepting the video while offline shows No Internet and starts no ad.
		Host.Click(Popup.buttons[0]);
		Assert.Equal("No Internet", Popup.title.text);
		Assert.False(RewardedVideoAd.Playing);
		Assert.True(S.Juicy.Map.activeSelf);

		for (int i = 0; i < 5; i++)
			LifeManager.Instance.GainLife();
		// With full lives, the call answers with a message instead of offering a video.
		LifeManager.Instance.ConfirmWatchVideoForLife(2);
		Assert.Equal("Your lives are full!", Popup.message.text);
		NoScriptErrors();
	}

	[Fact]
	public void FirstRunOpensThePlatformTutorial()
	{
		// With no stored tutorial completion, the first panel is the first-run tutorial and the
		// flag stays set.
		Load(tutorialDone: false);
		Assert.Equal(PANEL.FIRST_TUTORIAL, PanelManager.Instance.type);
		Assert.True(Constants.IS_FIRST_TIME_TUTORIAL);
		NoScriptErrors();
	}

	[Fact]
	public void StoredTutorialOrDisabledPlatformTutorialOpensGameSelection()
	{
		// Set before Load to show that a stored completed tutorial clears it.
		Constants.IS_FIRST_TIME_TUTORIAL = true;
		Load();
		Assert.Equal(PANEL.GAME_SELECTION, PanelManager.Instance.type);
		Assert.False(Constants.IS_FIRST_TIME_TUTORIAL);
		Host.Reset();
		Constants.IS_FIRST_TIME_TUTORIAL = true;
		// Sets the private field before Awake runs, so the disabled flag is in place when the
		// scene picks its first panel.
		Load(tutorialDone: false, beforeAwake: s => Host.Set(s.Root.GetComponentInChildren<MiniGameProperties>(true), "_platformTutorialDisabled", true));
		Assert.Equal(PANEL.GAME_SELECTION, PanelManager.Instance.type);
		Assert.False(Constants.IS_FIRST_TIME_TUTORIAL);
		NoScriptErrors();
	}

	[Fact]
	public void FirstGameRunsTheTutorialStepsOnLevelOneAndStoresItComplete()
	{
		Load(tutorialDone: false);
		var connector = TalnetroGameConnector.Instance;
		var moves = S.Level.movesText.GetComponent<RectTransform>();
		Host.Click(S.Buttons["Play"]);
		Host.Frame(2);
		Assert.Equal(1, S.Juicy.CurrentLevel);
		Assert.True(PlatformPanelManager.Instance.isShowTutBar && connector.Paused);
		// While the tutorial bar shows, the moves text sits at y 89, and it moves to y 25 once the
		// bar closes.
		Assert.Equal(new Vector2(39, 89), moves.anchoredPosition);
		// A click with no target is a tap anywhere, which advances a tutorial step.
		Host.Click();
		Host.RunSeconds(0.5f);
		Assert.Equal(1, connector.GetCurrentTutorialStep());
		Host.Click();
		Host.RunSeconds(3f);
		// Step 2 waits for a match: a tap leaves it open.
		Host.Click();
		Host.RunSeconds(0.5f);
		Assert.Equal(2, connector.GetCurrentTutorialStep());
		// The match finishes step 2 and the tutorial, which is stored as BigTimeFirstTimeTutorial
		// = 1. The connector stays paused until a fresh level start.
		S.Level.Match(Target.RED, 3);
		Host.RunSeconds(0.5f);
		Assert.False(PlatformPanelManager.Instance.isShowTutBar);
		Assert.True(connector.Paused);
		Assert.Equal(new Vector2(39, 25), moves.anchoredPosition);
		Assert.Equal(1, PlayerPrefs.GetInt("BigTimeFirstTimeTutorial"));
		Assert.True(S.Mini.TutorialComplete && PlatformPanelManager.Instance.IsTutorialComplete());
		Host.Click(S.Buttons["Pause"]);
		Host.Click(S.Buttons["Quit"]);
		Play(1);
		Assert.False(connector.Paused);
		NoScriptErrors();
	}

	[Fact]
	public void CompletedTutorialStartsAtTheMapAndTheBannerWaitsForTheChallengePanel()
	{
		Load();
		Host.Click(S.Buttons["Start"]);
		Assert.True(S.Juicy.Map.activeSelf);
		Assert.False(S.Juicy.Game.activeSelf || PlatformPanelManager.Instance.isShowTutBar);
		// While the challenge panel flag is set, the level waits. About four seconds after it
		// clears, play starts.
		PlatformPanelManager.Instance.isShowChallenge = true;
		Play(1);
		Assert.Equal(GameState.Waiting, S.Level.gameStatus);
		PlatformPanelManager.Instance.isShowChallenge = false;
		Host.RunSeconds(4f);
		Assert.Equal(GameState.Playing, S.Level.gameStatus);
		NoScriptErrors();
	}
}
