using UnityEngine;

namespace TALNETRO
{
	public class GameInfo
	{
		public string GameName;
	}

	/// <summary>
	/// The single-game platform's scene state: which scene shows, the tutorial bar and challenge
	/// flags, and whether the mini-game's tutorial is complete.
	/// </summary>
	public class PlatformPanelManager : Singleton<PlatformPanelManager>
	{
		private const string TUTORIAL_COMPLETE_KEY = "BigTimeFirstTimeTutorial";

		public SCENE currentScene;
		public bool isShowTutBar;
		public bool isShowChallenge;
		public GameInfo gameInfo = new GameInfo { GameName = ExclusiveConstants.MINIGAME_NAME };

		public void SwitchScene(SCENE scene, PANEL panel)
		{
			currentScene = scene;
			PanelManager.Instance.OpenPanel(panel);
		}

		/// <summary>
		/// The intro leads to the main scene, where the live Scene checks the first-time tutorial.
		/// </summary>
		public void LoadIntroAsset()
		{
			currentScene = SCENE.MAIN;
			Scene scene = FindObjectOfType<Scene>();
			if (scene != null)
			{
				scene.CheckFirstTimeTutorial();
			}
		}

		/// <summary>
		/// One stored flag, also read by the mini-game as TutorialComplete and by the first-time
		/// tutorial check at start-up.
		/// </summary>
		public bool IsTutorialComplete()
		{
			return PlayerPrefs.GetInt(TUTORIAL_COMPLETE_KEY, 0) == 1;
		}

		public void SetTutorialComplete()
		{
			PlayerPrefs.SetInt(TUTORIAL_COMPLETE_KEY, 1);
			PlayerPrefs.Save();
		}
	}
}
