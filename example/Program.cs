/*
 * Drives one scripted session: it starts the backend server, points Constants.SERVER_URL at it,
 * resets Host and loads the scene. It then alternates actions (button clicks, screen taps, map
 * taps, matches) with Host.RunSeconds, printing a text snapshot of the screen after each labelled
 * step. Every helper reads the static scene s, so Main sets it before any helper runs. After the
 * script the server stops and each exception Host gathered is printed.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using BackendStandIn;
using TALNETRO;
using UnityEngine;

/// <summary>
/// The start: runs the backend stand-in, loads the scene, plays one scripted session of taps and
/// clicks, and prints what the screen shows after each step.
/// </summary>
public static class Program
{
	/// <summary>
	/// Assigned once in Main and read by every helper and by Print.
	/// </summary>
	static GameScene s;

	public static void Main()
	{
		var server = new BackendServer();
		// Set before Load so the start-up's requests go to this server; the first step then lists
		// what it received.
		Constants.SERVER_URL = server.Start();
		Host.Reset();
		s = GameScene.Load();

		Step("The app starts: login, version check, bundle version, intro", 1f);
		// Paths of the requests the server received, in their recorded order.
		Console.WriteLine("  backend calls: " + string.Join(" ", server.Requests.Select(r => r.Path)));

		Click("Play", "First run: the platform's tutorial panel's Play starts level 1 with the tutorial", 1.5f);
		Tap("Tap: the banner closes and the first tutorial step is done", 1.5f);
		Tap("Tap: the second step is done", 0.5f);
		Match(Target.RED, 3, "Match 3 red jellies: the last step is done", 0.5f);
		Match(Target.RED, 20, "Match 20 red jellies: the target is met with 3 stars", 1f);
		Step("The level's end", 3f);

		Click("Levels", "Back to the map", 0.5f);
		TapLevel(2, "Tap level 2");
		Step("The banner closes by itself", 3.5f);
		// Thirty separate calls, each one match and, on a moves level, one move used.
		for (int i = 0; i < 30; i++)
			s.Level.Match(Target.RED, 1);
		Step("30 moves without a green jelly: the level is lost", 0.5f);

		// A null description runs the time without printing.
		Click("Levels", null, 0.5f);
		// Each round waits 4 s, long enough for the banner to close by itself, then pauses and
		// quits.
		for (int i = 0; i < 4; i++)
		{
			TapLevel(2, null);
			Step(null, 4f);
			Click("Pause", null, 0.1f);
			Click("Quit", null, 0.5f);
		}
		Step("Level 2 started, paused and quit four times: no lives left", 0f);
		TapLevel(2, "Tap level 2 with no lives");
		// Clicks the popup's first button, whichever label it shows.
		ClickPopup(0, "Yes: the video plays", 0.5f);
		Step("The video is watched: a life, the app bonus credit, and level 2 starts", 1f);

		server.Stop();
		foreach (var e in Host.Exceptions)
			Console.WriteLine("script error: " + e);
	}

	/// <summary>
	/// Time always advances first; a description of null skips the printout, and 0 seconds prints
	/// the current state at once.
	/// </summary>
	static void Step(string what, float seconds)
	{
		Host.RunSeconds(seconds);
		if (what == null)
			return;
		Console.WriteLine();
		Console.WriteLine("== " + what);
		Print();
	}

	static void Click(string button, string what, float seconds)
	{
		Host.Click(s.Buttons[button]);
		Step(what, seconds);
	}

	static void ClickPopup(int button, string what, float seconds)
	{
		Host.Click(ForegroundManager.Instance.popup.buttons[button]);
		Step(what, seconds);
	}

	static void Tap(string what, float seconds)
	{
		// A tap at the fixed screen point (540, 960).
		Host.Click(new Vector3(540, 960, 0));
		Step(what, seconds);
	}

	static void TapLevel(int level, string what)
	{
		// Calls the level's OnClick directly, and locked levels ignore it. GetLevel returns null
		// outside 1..level count, so the number must lie in that range.
		s.Map.GetLevel(level).OnClick();
		Step(what, 0.2f);
	}

	static void Match(Target type, int count, string what, float seconds)
	{
		s.Level.Match(type, count);
		Step(what, seconds);
	}

	/// <summary>
	/// What the screen shows: the strip and lives, any popup and panel, then the map or the level.
	/// </summary>
	static void Print()
	{
		var strip = ForegroundManager.Instance.stripPanel;
		// The tutorial step is stored from 0, so 1 is added to show it counted from 1.
		Console.WriteLine("  [tickets " + strip.ticketCounter.textField.text + "] [lives " + s.LivesCount.text + " " + Plain(s.LivesTimer.text) + "]"
			+ (PlatformPanelManager.Instance.isShowTutBar ? " [tutorial step " + (TalnetroGameConnector.Instance.GetCurrentTutorialStep() + 1) + "]" : "")
			+ (ForegroundManager.Instance.loader.activeSelf ? " [loading]" : "")
			+ (RewardedVideoAd.Playing ? " [video ad playing over the backdrop]" : ""));
		var popup = ForegroundManager.Instance.popup;
		if (popup.gameObject.activeSelf)
			Console.WriteLine("  popup \"" + popup.title.text + "\": " + popup.message.text + "  " + string.Join(" ", popup.buttons.Where(b => b.gameObject.activeSelf).Select(b => "[" + b.GetComponentInChildren<UnityEngine.UI.Text>().text + "]")));
		if (PanelManager.Instance.type == PANEL.GAMEOVER)
		{
			// Stars are counted as active star objects out of three.
			Console.WriteLine("  GAME OVER: " + s.GameOverTitle.text + "  stars " + s.GameOverStars.Count(g => g.activeSelf) + "/3" + (s.PerfectStars.activeSelf ? " +perfect" : "")
				+ "  score " + s.TotalScore.scoreText.text + "  tickets " + s.TotalScore.totalTicket.text + " " + s.TotalScore.influenceText.text + "  [Retry] [Next] [Levels]");
		}
		else if (PanelManager.Instance.type != PANEL.NONE)
		{
			Console.WriteLine("  panel " + PanelManager.Instance.type);
		}
		if (s.Juicy.Map.activeSelf)
		{
			// Shows the first six levels. A level with 2 stars prints "2 **.", and Math.Max keeps
			// the padding at zero for a count of 4 ("****").
			Console.WriteLine("  MAP: " + string.Join("  ", s.Map.MapLevels.Take(6).Select(l => l.Number + (l.IsLocked ? " locked" : " " + new string('*', l.StarsCount) + new string('.', Math.Max(0, 3 - l.StarsCount)))))
				+ "  ... " + s.Map.MapLevels.Count() + " levels; " + PlayerProfile.currentCharacter + " stands at level " + s.Map.MapLevels.Last(l => !l.IsLocked).Number);
		}
		if (s.Juicy.Game.activeSelf)
		{
			if (s.PrePlay.gameObject.activeSelf)
				Console.WriteLine("  LEVEL " + s.Juicy.CurrentLevel + " banner: " + s.BannerText.text + " " + s.BannerLimit.text);
			// Each visible target prints "done" or the progress text it currently shows.
			Console.WriteLine("  level " + s.Juicy.CurrentLevel + " " + s.Level.gameStatus + ": targets " + string.Join(" ", s.Targets.Where(t => t.gameObject.activeSelf).Select(t => t.Completed ? "done" : t.GetComponentInChildren<TMPro.TextMeshProUGUI>().text))
				+ "  " + (s.Level.limitType == LIMIT.TIME ? "time " : "moves ") + s.Level.movesText.text + "  score " + LevelManager.Score.GetDecryptedInt + "  stars " + s.Level.stars
				+ (s.PreComplete.gameObject.activeSelf ? (s.Level.stars < 3 ? "  GOOD JOB!" : "  AWESOME!") : "") + (s.LevelComplete.gameObject.activeSelf ? "  LEVEL COMPLETE" : ""));
		}
	}

	static string Plain(string text)
	{
		// Drops everything between angle brackets, e.g. "<b>4</b> 1:30" becomes "4 1:30"; null
		// becomes an empty string.
		return Regex.Replace(text ?? "", "<[^>]+>", "");
	}
}
