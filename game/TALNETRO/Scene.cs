/*
 * Abstract scene base that ties together network callbacks, first-run tutorial routing and
 * game-flow broadcasts. Enabling it subscribes the subclass's CheckConnection and
 * OnLoginGameFinished to NetworkCommunication, and disabling it removes them. The asset bundle
 * sequence starts in ReceivedProductInfo or VersionCheckComplete, which hook GetAssetBundle to
 * OnGetBundleVersion and request the bundle version. GetAssetBundle then stores that version and
 * loads the intro while in the menu. The Call* methods raise static events, so every subscriber
 * hears them whichever Scene instance raises them.
 */
using UnityEngine;
using TMPro;

namespace TALNETRO
{
	public abstract class Scene : MonoBehaviour {
		protected PANEL _toPanel;
		public PANEL toPanel { get { return _toPanel; } set { _toPanel = value; } }

		public delegate void OnRestart();
		public static event OnRestart onRestart;

		public delegate void OnPause(bool isPause);
		public static event OnPause onPause;

		public delegate void OnStartGame();
		public static event OnStartGame onStartGame;

		public delegate void OnQuitGame();
		public static event OnQuitGame onQuitGame;

		public delegate void OnLevelList();
		public static event OnLevelList onLevelList;

		public delegate void OnRetryLevel();
		public static event OnRetryLevel onRetryLevel;

		public delegate void OnNextLevel();
		public static event OnNextLevel onNextLevel;

		protected abstract void CheckConnection(bool isConnect, REST rest);

		protected abstract void OnLoginGameFinished();

		void OnEnable() {
			NetworkCommunication.OnConnection += CheckConnection;
			NetworkCommunication.OnLoginGameFinished += OnLoginGameFinished;
		}

		void OnDisable() {
			NetworkCommunication.OnConnection -= CheckConnection;
			NetworkCommunication.OnLoginGameFinished -= OnLoginGameFinished;
		}
		/// <summary>
		/// Unhooks itself first so that each request is handled once. data must be an integer
		/// string: Convert.ToInt32 throws on other text and turns null into 0.
		/// </summary>
		public void GetAssetBundle(string data) {
			NetworkCommunication.OnGetBundleVersion -= GetAssetBundle;
			// -1 is the default when no version has been stored yet.
			int currVersion = PlayerPrefs.GetInt("BigTimeBundleVersion", -1);
			int updatedVersion = System.Convert.ToInt32(data);
			if(currVersion != updatedVersion){
				currVersion = updatedVersion;
				PlayerPrefs.SetInt("BigTimeBundleVersion", currVersion);
			}
			// Reports the bundle as loaded only while the stored flag is still 0.
			if (PlayerPrefs.GetInt ("BigTimeBundleLoaded", 0) == 0) {
				NetworkCommunication.Instance.AssetBundleLoaded ();
			}
			ForegroundManager.Instance.HideLoader();
			// Picks whichever manager tracks the current scene for this platform mode; the intro
			// loads only from the menu.
			if (ExclusiveConstants.SINGLE_GAME_PLATFORM) {
				if (PlatformPanelManager.Instance.currentScene == SCENE.MENU) {
					PlatformPanelManager.Instance.LoadIntroAsset();
				}
			} else {
				if (SceneManager.Instance.currentScene == SCENE.MENU) {
					SceneManager.Instance.LoadIntroAsset();
				}
			}
		}

		public void VersionCheckComplete(string data){
			NetworkCommunication.OnGetProductInfo -= ReceivedProductInfo;
			NetworkCommunication.OnGetBundleVersion += GetAssetBundle;
			NetworkCommunication.Instance.GetAssetBundle();
		}

		public void ReceivedProductInfo(){
			NetworkCommunication.OnGetProductInfo -= ReceivedProductInfo;
			NetworkCommunication.OnGetBundleVersion += GetAssetBundle;
			NetworkCommunication.Instance.GetAssetBundle();
		}
		public void CheckFirstTimeTutorial() {
			// A stored 1 or a platform setting skips the first tutorial. Otherwise
			// IS_FIRST_TIME_TUTORIAL marks the run as first-time and the tutorial panel opens.
			int showTutorial = PlayerPrefs.GetInt ("BigTimeFirstTimeTutorial", 0);
			if (showTutorial == 1 || MiniGameProperties.Instance.PlatformTutorialDisabled()) {
				Constants.IS_FIRST_TIME_TUTORIAL = false;
				PanelManager.Instance.OpenPanel (PANEL.GAME_SELECTION);
			} else {
				Constants.IS_FIRST_TIME_TUTORIAL = true;
				PanelManager.Instance.OpenPanel (PANEL.FIRST_TUTORIAL);
			}
		}
		/// <summary>
		/// The NetworkCommunication events are static and would keep this destroyed instance
		/// reachable, so the bundle, product-info and version handlers are removed here.
		/// </summary>
		private void OnDestroy () {
            CleanupEvents();
            NetworkCommunication.OnGetBundleVersion -= GetAssetBundle;
        }

		public void CleanupEvents() {
			NetworkCommunication.OnGetProductInfo -= ReceivedProductInfo;
			NetworkCommunication.OnCheckVersion -= VersionCheckComplete;
		}

		/// <summary>
		/// Restart also raises an unpause, so listeners leave the paused state after a restart.
		/// </summary>
		public void CallRestartGame() {
			if (onRestart != null) {
				onRestart();
			}
			if (onPause != null) {
				onPause(false);
			}
		}

		public void PauseGame() {
			if (onPause != null) {
				onPause(true);
			}
		}

		public void ResumeGame() {
			if (onPause != null) {
				onPause(false);
			}
		}

		public void CallStartGame() {
			if (onStartGame != null) {
				onStartGame();
			}
		}

		public void CallQuitGame() {
			if (onQuitGame != null) {
				onQuitGame();
			}
		}

		public void CallRetryLevel() {
			if (onRetryLevel != null) {
				onRetryLevel();
			}
		}

		public void CallLevelScreen() {
			if (onLevelList != null) {
				onLevelList();
			}
		}

		public void CallNextLevel() {
			if (onNextLevel != null) {
				onNextLevel();
			}
		}

		/// <summary>
		/// Outside the game scene, while a panel is open, each new touch plays a touch effect at
		/// its screen position.
		/// </summary>
		void Update() {
			// Is in Menu 
			if ((ExclusiveConstants.SINGLE_GAME_PLATFORM && PlatformPanelManager.Instance.currentScene != SCENE.GAME)
				|| (!ExclusiveConstants.SINGLE_GAME_PLATFORM && SceneManager.Instance.currentScene != SCENE.GAME)) {
				if (PanelManager.Instance.type != PANEL.NONE) {
					foreach (var touch in Input.touches)
					{
						if (touch.phase == TouchPhase.Began)
						{
							ForegroundManager.Instance.PlayTouchEffectAtPosition(touch.position);
						}
					}
				}
			}
		}
	}
}
