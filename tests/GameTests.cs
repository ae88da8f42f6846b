/*
 * Runs the whole scene through the base class's Load and drives it as a player would: map taps,
 * panel clicks, S.Level.Match calls, and Host.RunSeconds to let banners and timers move. Results
 * are read from map stars and locks, the game over panel, PlayerPrefs progress, the decrypted
 * ticket balance, analytics events and the requests the test server received. Progress is one star
 * digit per unlocked level, stored under a key starting with bbsd_.
 */
using System;
using System.Linq;
using BackendStandIn;
using TALNETRO;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game screen (map, a level from its banner to its end) and the game over with its tickets,
/// progress and panel buttons, through the example's scene.
/// </summary>
public class GameTests : GameTest
{
	[Fact]
	public void GameStartFadesInLoadsSavedProgressAndPlacesTheCharacter()
	{
		// Saved under the bare bbsd_ prefix because this load does no platform start up; levels 1
		// to 4 get 3, 2, 1 and 0 stars, and the 0 still unlocks level 4.
		PlayerPrefs.SetString("bbsd_", "3210");
		PlayerProfile.currentCharacter = CHARACTER.George;
		Load(startUp: false);
		SpriteRenderer fade = S.Juicy.transform.Find("Fade").GetComponent<SpriteRenderer>();
		// One second after Load the fade is only part way; 2.1 s more clears it.
		Assert.InRange(fade.color.a, 0.1f, 0.9f);
		Host.RunSeconds(2.1f);
		Assert.Equal(0f, fade.color.a);
		Assert.Equal(new[] { 3, 2, 1, 0 }, Enumerable.Range(1, 4).Select(n => S.Map.GetLevel(n).StarsCount));
		Assert.Equal(4, S.Map.MapLevels.Count(l => !l.IsLocked));
		// George uses character_3 and stands on level 4, the last unlocked level.
		Assert.Equal("character_3", S.Character.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal(S.Map.GetLevel(4).transform.position, S.Character.transform.position);
		Assert.Equal(0f, S.Character.transform.position.y);
		NoScriptErrors();
	}

	[Fact]
	public void MapShowsLocksAndStarsAndATapStartsOnlyAnUnlockedLevel()
	{
		Load(startUp: false);
		Assert.Equal(JuicyManager.MAX_LEVELS, S.Map.MapLevels.Count());
		MapLevel one = S.Map.GetLevel(1), two = S.Map.GetLevel(2);
		Assert.True(two.transform.Find("Lock").gameObject.activeSelf);
		Assert.False(Stars(two).gameObject.activeSelf);
		// A tap on locked level 2 starts nothing and saves no progress.
		two.OnClick();
		Assert.Equal(0, S.Juicy.CurrentLevel);
		Assert.False(PlayerPrefs.HasKey("bbsd_"));
		// UpdateState(4) shows perfect_4; UpdateState(2) shows stars_2 and the level's lock is
		// off.
		two.UpdateState(4);
		one.UpdateState(2);
		Assert.Equal("perfect_4", Stars(two).sprite.name);
		Assert.Equal("stars_2", Stars(one).sprite.name);
		Assert.False(one.transform.Find("Lock").gameObject.activeSelf);
		one.OnClick();
		Assert.Equal(1, S.Juicy.CurrentLevel);
		Assert.True(S.Juicy.Game.activeSelf);
		NoScriptErrors();
	}

	[Fact]
	public void StartingALevelHidesTheMapUnpausesAndLoadsIt()
	{
		Load();
		// TryStartLevel clears the connector's pause, hides the map and loads level 1's 25 moves
		// behind its banner; StartLevel(0) goes back to the map.
		TalnetroGameConnector.Instance.Paused = true;
		S.Juicy.TryStartLevel(1);
		Assert.False(S.Juicy.Map.activeSelf);
		Assert.True(S.Juicy.Game.activeSelf);
		Assert.False(TalnetroGameConnector.Instance.Paused);
		Assert.Equal("25", S.Level.movesText.text);
		Assert.True(S.PrePlay.gameObject.activeSelf);
		S.Juicy.StartLevel(0);
		Assert.True(S.Juicy.Map.activeSelf);
		Assert.False(S.Juicy.Game.activeSelf);
		NoScriptErrors();
	}

	[Fact]
	public void WithoutLivesAVideoIsOfferedAndBeforeTheTutorialThePauseStays()
	{
		// With no lives, the tap opens the popup instead of the level; with the tutorial
		// unfinished, StartLevel leaves the pause on.
		PlayerPrefs.SetInt("Lives", 0);
		Load(tutorialDone: false);
		S.Map.GetLevel(1).OnClick();
		Assert.True(ForegroundManager.Instance.popup.gameObject.activeSelf);
		Assert.True(S.Juicy.Map.activeSelf);
		TalnetroGameConnector.Instance.Paused = true;
		S.Juicy.StartLevel(1);
		Assert.True(TalnetroGameConnector.Instance.Paused);
		NoScriptErrors();
	}

	[Fact]
	public void LoadLevelSetsTargetsAndTheBannerWhichATapClosesAfterOneSecond()
	{
		Load();
		S.Map.GetLevel(1).OnClick();
		Assert.Equal("Collect the red jellies!", S.BannerText.text);
		Assert.Equal("In 25 moves", S.BannerLimit.text);
		Assert.Equal("0/10", Progress(0).text);
		Assert.Equal("jelly_red", S.Targets[0].transform.Find("Icon").GetComponent<Image>().sprite.name);
		Assert.False(S.Targets[1].gameObject.activeSelf);
		// A tap 0.5 s after the banner opens is ignored; a tap at 1.1 s closes it and play begins.
		Host.RunSeconds(0.5f);
		Host.Click(Vector3.zero);
		Host.RunSeconds(0.6f);
		Assert.Equal(GameState.Waiting, S.Level.gameStatus);
		Host.Click(Vector3.zero);
		Host.RunSeconds(0.6f);
		Assert.False(S.PrePlay.gameObject.activeSelf);
		Assert.Equal(GameState.Playing, S.Level.gameStatus);
		NoScriptErrors();
	}

	[Fact]
	public void BannerDescribesStarTargetsTimeAndEveryTargetAndALoadResetsPlay()
	{
		Load();
		Play(1);
		// StartLevel(4) wipes the score from these red matches and restores the 25 moves.
		S.Level.Match(Target.RED, 5);
		S.Juicy.StartLevel(4);
		// Star-target levels state their star count, with Star singular for 1; level 5 runs on a
		// 1:15 clock; level 11 shows two targets, the second green, and hides the third.
		Assert.Equal("Get 2 Stars!", S.BannerText.text);
		Assert.Equal(0, LevelManager.Score.GetDecryptedInt);
		Assert.Equal("25", S.Level.movesText.text);
		S.Juicy.StartLevel(12);
		Assert.Equal("Get 1 Star!", S.BannerText.text);
		S.Juicy.StartLevel(5);
		Assert.Equal("In 1:15", S.BannerLimit.text);
		S.Juicy.StartLevel(11);
		Assert.Equal(new[] { true, true, false }, S.Targets.Select(t => t.gameObject.activeSelf));
		Assert.Equal("jelly_green", S.PrePlay.transform.Find("Icon1").GetComponent<Image>().sprite.name);
		Assert.False(S.PrePlay.transform.Find("Icon2").gameObject.activeSelf);
		NoScriptErrors();
	}

	[Fact]
	public void MatchesCountTargetsScoreStarsAndMoves()
	{
		Load();
		Play(1);
		int matches = 0;
		Action count = () => matches++;
		// MatchedJellies is broadcast once per Match call, so two calls give 2.
		Messenger.AddListener("MatchedJellies", count);
		S.Level.Match(Target.BLUE, 10);
		S.Level.Match(Target.RED, 4);
		Messenger.RemoveListener("MatchedJellies", count);
		Assert.Equal(2, matches);
		// Only red counts toward level 1's target of 10. A score of 140 for 14 jellies fits 10
		// points each, and each Match uses one move, taking 25 down to 23.
		Assert.Equal("4/10", Progress(0).text);
		Assert.Equal(140, LevelManager.Score.GetDecryptedInt);
		Assert.Equal(1, S.Level.stars);
		Assert.Equal("23", S.Level.movesText.text);
		NoScriptErrors();
	}

	[Fact]
	public void TimeLevelCountsDownOnlyWhilePlayingUntilStopped()
	{
		Load();
		S.Juicy.StartLevel(5);
		// Matches during the banner score nothing, and the clock holds at 1:15 through the 4 s
		// banner; 10 s later it reads 1:05, and StopTimer freezes it.
		S.Level.Match(Target.RED, 5);
		Assert.Equal(0, LevelManager.Score.GetDecryptedInt);
		Host.RunSeconds(4f);
		Assert.Equal("1:15", S.Level.movesText.text);
		Host.RunSeconds(10f);
		Assert.Equal("1:05", S.Level.TimeLeftString());
		S.Level.StopTimer();
		Host.RunSeconds(5f);
		Assert.Equal("1:05", S.Level.movesText.text);
		NoScriptErrors();
	}

	[Fact]
	public void APausedTimeLevelHoldsItsClockAndAQuitStopsTheWinsGameOver()
	{
		Load();
		S.Juicy.StartLevel(5);
		// 4 s of banner and then 5 s of play leave 1:10.
		Host.RunSeconds(9f);
		Assert.Equal("1:10", S.Level.movesText.text);
		Host.Click(S.Buttons["Pause"]);
		// Eighty paused seconds, longer than the whole clock, change nothing: still Playing, still
		// 1:10, no life lost. 10 s after Resume the clock reads 1:00.
		Host.RunSeconds(80f);
		Assert.Equal((GameState.Playing, PANEL.PAUSE, "1:10", 5), (S.Level.gameStatus, PanelManager.Instance.type, S.Level.movesText.text, LifeManager.Instance.Lives));
		Host.Click(S.Buttons["Resume"]);
		Host.RunSeconds(10f);
		Assert.Equal("1:00", S.Level.movesText.text);
		// Quitting during the win banners: the map stays, with no game over behind the quit.
		S.Juicy.StartLevel(2);
		Host.RunSeconds(4f);
		S.Level.Match(Target.GREEN, 20);
		Assert.Equal(GameState.Win, S.Level.gameStatus);
		Host.Click(S.Buttons["Pause"]);
		Host.Click(S.Buttons["Quit"]);
		Host.RunSeconds(4f);
		Assert.Equal((PANEL.NONE, true), (PanelManager.Instance.type, S.Juicy.Map.activeSelf));
		NoScriptErrors();
	}

	[Fact]
	public void MetTargetsWinWithBannersAndSoundsThenGameOver()
	{
		Load();
		Play(1);
		// Thirty red jellies win with the Awesome banner rather than GoodJob and tick the target;
		// the star sound plays by 1 s, and the game over panel comes only after 3 s.
		S.Level.Match(Target.RED, 30);
		Assert.Equal(GameState.Win, S.Level.gameStatus);
		Assert.True(S.PreComplete.transform.Find("Awesome").gameObject.activeSelf);
		Assert.False(S.PreComplete.transform.Find("GoodJob").gameObject.activeSelf);
		Assert.True(S.LevelComplete.gameObject.activeSelf);
		Assert.True(S.Targets[0].transform.Find("Check").GetComponent<Image>().enabled);
		Host.RunSeconds(1f);
		Assert.Equal("SFX/Star_win_03", UnityEngine.Object.FindObjectOfType<AudioSource>().clip.name);
		Assert.NotEqual(PANEL.GAMEOVER, PanelManager.Instance.type);
		Host.RunSeconds(2f);
		Assert.Equal(PANEL.GAMEOVER, PanelManager.Instance.type);
		NoScriptErrors();
	}

	[Fact]
	public void FewStarsAreAGoodJobStarTargetsCountStarsAndUsedUpMovesOrTimeLoseAtOnce()
	{
		Load();
		Play(1);
		// Ten red jellies give the GoodJob banner; Next then opens level 2, whose target is green.
		S.Level.Match(Target.RED, 10);
		Assert.True(S.PreComplete.transform.Find("GoodJob").gameObject.activeSelf);
		Host.RunSeconds(3f);
		Host.Click(S.Buttons["Next"]);
		Host.RunSeconds(4f);
		// Level 2 is expected to allow 30 moves: play goes on after 29 red matches, and the 30th
		// loses with Level Failed.
		for (int i = 0; i < 29; i++)
			S.Level.Match(Target.RED, 1);
		Assert.Equal(GameState.Playing, S.Level.gameStatus);
		S.Level.Match(Target.RED, 1);
		Assert.Equal(GameState.Lose, S.Level.gameStatus);
		Assert.Equal("Level Failed", S.GameOverTitle.text);
		// 80 s outlasts level 5's banner and 1:15 clock, so the level is lost at 0:00.
		S.Juicy.StartLevel(5);
		Host.RunSeconds(80f);
		Assert.Equal(GameState.Lose, S.Level.gameStatus);
		Assert.Equal("0:00", S.Level.movesText.text);
		// Level 4 asks for two stars: 35 red jellies fall short and the 36th wins.
		S.Juicy.StartLevel(4);
		Host.RunSeconds(4f);
		S.Level.Match(Target.RED, 35);
		Assert.Equal(GameState.Playing, S.Level.gameStatus);
		S.Level.Match(Target.RED, 1);
		Assert.Equal(GameState.Win, S.Level.gameStatus);
		NoScriptErrors();
	}

	[Fact]
	public void AudioPlaysTheClipWithItsSettingsAndQualitySetsAntialiasing()
	{
		Load(startUp: false);
		// Startup sets antialiasing to 2 and the frame rate to 60; LOW quality turns antialiasing
		// off.
		Assert.Equal(2, QualitySettings.antiAliasing);
		Assert.Equal(60, Application.targetFrameRate);
		Messenger.Broadcast("OnSetQuality", QualitySetting.LOW);
		Assert.Equal(0, QualitySettings.antiAliasing);
		AudioManager.Play("SFX/BannerIn", SoundType.SFX, 0.5f, 2f, 2f, 1f);
		AudioSource source = UnityEngine.Object.FindObjectOfType<AudioSource>();
		Assert.True(source.isPlaying);
		// The call's values show up as volume 0.5, pitch 2, echo delay 200 and low-pass cutoff
		// 5000; 0.05 s later the source object is gone.
		Assert.Equal(new[] { 0.5f, 2f, 200f, 5000f }, new[] { source.volume, source.pitch, source.GetComponent<AudioEchoFilter>().delay, source.GetComponent<AudioLowPassFilter>().cutoffFrequency });
		Host.RunSeconds(0.05f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<AudioSource>());
		NoScriptErrors();
	}

	[Fact]
	public void PanelButtonsReachTheMiniGame()
	{
		Load();
		// Start, Pause, Resume, Quit and Retry each reach the mini game. Quit during play costs
		// one of 5 lives and returns to the map, and Retry after a win reloads level 1 as Waiting.
		Assert.True(Host.Click(S.Buttons["Start"]));
		Assert.True(S.Juicy.Map.activeSelf);
		Assert.Equal(PANEL.NONE, PanelManager.Instance.type);
		Play(1);
		Host.Click(S.Buttons["Pause"]);
		Assert.Equal(PANEL.PAUSE, PanelManager.Instance.type);
		Assert.True(TalnetroGameConnector.Instance.Paused);
		Host.Click(S.Buttons["Resume"]);
		Assert.False(TalnetroGameConnector.Instance.Paused);
		Host.Click(S.Buttons["Pause"]);
		Host.Click(S.Buttons["Quit"]);
		Assert.Equal(4, LifeManager.Instance.Lives);
		Assert.True(S.Juicy.Map.activeSelf);
		Play(1);
		S.Level.Match(Target.RED, 30);
		Host.RunSeconds(3f);
		Host.Click(S.Buttons["Retry"]);
		Assert.Equal(GameState.Waiting, S.Level.gameStatus);
		Assert.Equal(1, S.Juicy.CurrentLevel);
		NoScriptErrors();
	}

	[Fact]
	public void StartRestartQuitNextAndLevelsFollowTheirRules()
	{
		// With _hidePlatformVisually set and the tutorial unfinished, the Play button starts level
		// 1. A restart returns to the map, and quitting from there costs no life.
		Load(tutorialDone: false, beforeAwake: s => Host.Set(s.Root.GetComponentInChildren<MiniGameProperties>(true), "_hidePlatformVisually", true));
		Host.Click(S.Buttons["Play"]);
		Assert.Equal(1, S.Juicy.CurrentLevel);
		S.Scene.CallRestartGame();
		Assert.True(S.Juicy.Map.activeSelf);
		S.Scene.CallQuitGame();
		Assert.Equal(5, LifeManager.Instance.Lives);
		PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", 1);
		Play(1);
		S.Level.Match(Target.RED, 30);
		Host.RunSeconds(3f);
		// Next goes on after a win, stays on level 2 after the moves run out, and returns to the
		// map after the last level.
		S.Scene.CallNextLevel();
		Assert.Equal(2, S.Juicy.CurrentLevel);
		Host.RunSeconds(4f);
		for (int i = 0; i < 30; i++)
			S.Level.Match(Target.RED, 1);
		S.Scene.CallNextLevel();
		Assert.Equal(2, S.Juicy.CurrentLevel);
		S.Juicy.StartLevel(JuicyManager.MAX_LEVELS);
		S.Scene.CallNextLevel();
		Assert.True(S.Juicy.Map.activeSelf);
		S.Juicy.StartLevel(1);
		S.Mini.enabled = false;
		// CallLevelScreen does nothing while the mini game component is disabled.
		S.Scene.CallLevelScreen();
		Assert.True(S.Juicy.Game.activeSelf);
		S.Mini.enabled = true;
		S.Scene.CallLevelScreen();
		Assert.True(S.Juicy.Map.activeSelf);
		NoScriptErrors();
	}

	[Fact]
	public void WinningGameOverKeepsStarsUnlocksNextCreditsTicketsAndSubmitsProgress()
	{
		Load();
		long before = Tickets();
		Play(1);
		// 25 red jellies win with 3 stars but no perfect, unlock level 2 and save "30": a 3 for
		// level 1 and a 0 for the newly unlocked level 2.
		S.Level.Match(Target.RED, 25);
		Host.RunSeconds(3.1f);
		Assert.Equal("Level Complete!", S.GameOverTitle.text);
		Assert.Equal(3, S.GameOverStars.Count(g => g.activeSelf));
		Assert.False(S.PerfectStars.activeSelf);
		Assert.Equal(3, S.Map.GetLevel(1).StarsCount);
		Assert.False(S.Map.GetLevel(2).IsLocked);
		Assert.Single(Analytics.Events, e => e.name == "MiniGame_LevelComplete" && (int)e.data["Level"] == 1);
		Assert.Equal("30", PlayerPrefs.GetString(S.Mini.GetSaveKey()));
		Assert.Equal("3", S.TotalScore.scoreText.text);
		// 16 tickets are credited once, and the strip counter shows the new balance with commas.
		Assert.Equal("16", S.TotalScore.totalTicket.text);
		Assert.Equal(before + 16, Tickets());
		Assert.Equal(Conversion.AddCommas(before + 16), ForegroundManager.Instance.stripPanel.ticketCounter.textField.text);
		// The submit carries the 3 stars as score and the same progress string; a win costs no
		// life.
		ReceivedRequest submit = Server.Last(BackendServer.SubmitScorePath);
		Assert.Equal("3", submit.Field("score"));
		Assert.Equal("30", submit.Field("progress"));
		Assert.Equal(5, LifeManager.Instance.Lives);
		NoScriptErrors();
	}

	[Fact]
	public void GameOverNeverLowersStarsShowsPerfectStarsAndALossCostsALife()
	{
		Load();
		Play(1);
		S.Level.Match(Target.RED, 30);
		Host.RunSeconds(3f);
		Assert.True(S.PerfectStars.activeSelf);
		Assert.Equal(4, S.Map.GetLevel(1).StarsCount);
		Assert.Equal("perfect_4", Stars(S.Map.GetLevel(1)).sprite.name);
		Host.Click(S.Buttons["Retry"]);
		Host.RunSeconds(4f);
		// A replay with only 10 red jellies earns fewer stars, yet the map keeps 4, the score text
		// still shows 4, and no second level complete event is sent.
		S.Level.Match(Target.RED, 10);
		// The second LEVEL COMPLETE starts where the first did, not raised where it ended.
		Assert.Equal(0f, S.LevelComplete.transform.localPosition.y);
		Host.RunSeconds(3f);
		Assert.Equal(4, S.Map.GetLevel(1).StarsCount);
		Assert.Equal("4", S.TotalScore.scoreText.text);
		Assert.Single(Analytics.Events);
		Host.Click(S.Buttons["Retry"]);
		Host.RunSeconds(4f);
		for (int i = 0; i < 25; i++)
			S.Level.Match(Target.BLUE, 1);
		Assert.Equal("Level Failed", S.GameOverTitle.text);
		// The loss costs one life and leaves level 3 locked.
		Assert.Equal(4, LifeManager.Instance.Lives);
		Assert.True(S.Map.GetLevel(3).IsLocked);
		NoScriptErrors();
	}

	[Fact]
	public void TicketsTakeTheBoosterOnceAGameAndTheCounterGrowsWithCommas()
	{
		Load();
		// Brings the balance to exactly 1000.
		ScoreManager.Instance.AddCredit(ExclusiveConstants.MINIGAME_NAME, "test", 1000 - Tickets());
		BoosterManager.Instance.ActivateBooster(BoosterType.SUPER, 3);
		Play(1);
		S.Level.Match(Target.RED, 25);
		Host.RunSeconds(3f);
		// The SUPER booster of 3 turns this win's 16 tickets into 48; the extra GameOver credits
		// nothing more, so the balance is 1048.
		S.Mini.GameOver();
		Assert.Equal("48", S.TotalScore.totalTicket.text);
		Assert.Equal("3x", S.TotalScore.influenceText.text);
		Assert.True(S.TotalScore.activeBooster.activeSelf);
		Assert.Equal(1048, Tickets());
		AutoUpdateTextField counter = ForegroundManager.Instance.stripPanel.ticketCounter;
		Assert.Equal("1,048", counter.textField.text);
		Assert.Equal(340f, counter.rectTransform.sizeDelta.x);
		NoScriptErrors();
	}

	[Fact]
	public void ProgressIsOneStarDigitPerUnlockedLevelAndNewerServerDataWins()
	{
		Load();
		Host.Click(S.Buttons["Start"]);
		string key = S.Mini.GetSaveKey();
		// The key is bbsd_ followed by the user id the test server issued last; after Start it
		// holds "0", one unlocked level with no stars.
		Assert.Equal("bbsd_" + Server.Issued.Last().UserId, key);
		Assert.Equal("0", PlayerPrefs.GetString(key));
		// Longer server data wins: "332" gives level 3 two stars and unlocks three levels, so
		// level 4 stays locked; the shorter "1" is ignored.
		SetServerData("332");
		Assert.Equal("332", PlayerPrefs.GetString(key));
		Assert.Equal(2, S.Map.GetLevel(3).StarsCount);
		Assert.True(S.Map.GetLevel(4).IsLocked);
		SetServerData("1");
		// A tie in length and stars keeps the device's progress.
		SetServerData("323");
		Assert.Equal("332", PlayerPrefs.GetString(key));
		// "333", the same length with more stars, replaces "332".
		SetServerData("333");
		Assert.Equal(3, S.Map.GetLevel(3).StarsCount);
		S.Juicy.UnlockAllLevels();
		Assert.True(S.Juicy.Map.activeSelf);
		Assert.DoesNotContain(S.Map.MapLevels, l => l.IsLocked);
		NoScriptErrors();
	}

	[Fact]
	public void AGameOversSubmitBringsTheServersLongerProgressToTheMap()
	{
		Load();
		// The server holds longer progress for this user before the win.
		Server.Progress[Server.Issued.Last().UserId] = "3332";
		Play(1);
		S.Level.Match(Target.RED, 25);
		Host.RunSeconds(3.1f);
		// The submit still carries the device's "30"; afterwards the server's "3332" reaches the
		// map and PlayerPrefs, unlocking level 4 but not level 5.
		Assert.Equal("30", Server.Last(BackendServer.SubmitScorePath).Field("progress"));
		Host.Click(S.Buttons["Levels"]);
		Assert.Equal(new[] { 3, 3, 3, 2 }, Enumerable.Range(1, 4).Select(n => S.Map.GetLevel(n).StarsCount));
		Assert.Equal((false, true), (S.Map.GetLevel(4).IsLocked, S.Map.GetLevel(5).IsLocked));
		Assert.Equal("3332", PlayerPrefs.GetString(S.Mini.GetSaveKey()));
		NoScriptErrors();
	}

	[Fact]
	public void GameManagersOtherCallsReachTheMapLivesCharacterAndTickets()
	{
		Load(beforeAwake: s => Host.Set(s.Root.GetComponentInChildren<MiniGameProperties>(true), "_hidePlatformVisually", true));
		Play(1);
		// Both calls leave the level for the map; only the quit is checked for costing a life.
		S.Mini.ForceGameSelectionScene();
		Assert.True(S.Juicy.Map.activeSelf);
		Play(1);
		S.Mini.NoPlatformQuitGame();
		Assert.Equal(4, LifeManager.Instance.Lives);
		Assert.True(S.Juicy.Map.activeSelf);
		PlayerProfile.currentCharacter = CHARACTER.Ayce;
		S.Mini.CharacterChanged();
		Assert.Equal("character_4", S.Character.GetComponent<SpriteRenderer>().sprite.name);
		long before = Tickets();
		// The ticket bonus adds 5, and each hint adds one to hintsUsed.
		S.Mini.AwardTicketBonus(Vector3.zero);
		Assert.Equal(before + 5, Tickets());
		S.Mini.UsedHint();
		Assert.Equal(1, S.Mini.hintsUsed.GetDecryptedInt);
		Play(1);
		// Clean up hides the first target.
		S.Mini.GameOverCleanUp();
		Assert.False(S.Targets[0].gameObject.activeSelf);
		NoScriptErrors();
	}

	private void SetServerData(string progress)
	{
		// Server progress arrives through AchievementData, and SetAchievementData weighs it
		// against the device's progress.
		MiniGameProperties.Instance.AchievementData = progress;
		S.Mini.SetAchievementData();
	}

	private static SpriteRenderer Stars(MapLevel level)
	{
		return level.transform.Find("Stars").GetComponent<SpriteRenderer>();
	}

	private TMPro.TextMeshProUGUI Progress(int target)
	{
		return S.Targets[target].transform.Find("Progress").GetComponent<TMPro.TextMeshProUGUI>();
	}

	private static long Tickets()
	{
		// The ticket balance is kept encrypted in PlayerProfile.DrawPoints and is read by
		// decrypting it with the two keys.
		return Encryption.DecryptLong("<ENCRYPTION_KEY>", "<APP_KEY>", PlayerProfile.DrawPoints);
	}
}
