using System;
using System.IO;
using BackendStandIn;
using TALNETRO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from a reset engine, empty PlayerPrefs and its own backend stand-in, which the
/// game's server setting points at; Load brings up the example's scene.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly BackendServer Server = new BackendServer();
	protected GameScene S;

	protected GameTest()
	{
		Host.Reset();
		Kiip.Reset();
		Constants.IS_DRAWING = false;
		Constants.IS_FIRST_TIME_TUTORIAL = false;
		Constants.SERVER_URL = Server.Start();
	}

	/// <summary>
	/// The scene after its first second: with startUp the platform has logged in and shows its
	/// first panel; tutorialDone stores the mini-game's tutorial as complete beforehand.
	/// </summary>
	protected GameScene Load(bool startUp = true, bool tutorialDone = true, Action<GameScene> beforeAwake = null)
	{
		if (tutorialDone)
			PlayerPrefs.SetInt("BigTimeFirstTimeTutorial", 1);
		S = GameScene.Load(startUp, beforeAwake);
		Host.RunSeconds(1f);
		return S;
	}

	/// <summary>
	/// Taps level n on the map and lets its banner close by itself: the level is then Playing.
	/// </summary>
	protected void Play(int level)
	{
		S.Map.GetLevel(level).OnClick();
		Host.RunSeconds(4f);
	}

	protected static void NoScriptErrors()
	{
		Assert.Empty(Host.Exceptions);
	}

	public void Dispose()
	{
		if (Host.PrefsFile != null)
			File.Delete(Host.PrefsFile);
		Host.PrefsFile = null;
		Host.Reset();
		Server.Stop();
	}
}
