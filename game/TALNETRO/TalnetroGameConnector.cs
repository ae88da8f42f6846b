using System.Collections;
using System.Reflection;
using UnityEngine;

namespace TALNETRO
{
	/// <summary>
	/// Joins the platform and the running mini-game: the pause state, and the mini-game's tutorial,
	/// whose steps it runs through the mini-game's methods called by name, as SendMessage does.
	/// </summary>
	public class TalnetroGameConnector : Singleton<TalnetroGameConnector>
	{
		public bool Paused;
		public TalnetroMiniGameManager MiniGameManager;

		[SerializeField] private int _tutorialSteps = 3;

		private int _currentTutorialStep;
		private bool _tutorialRunning;

		public int GetCurrentTutorialStep()
		{
			return _currentTutorialStep;
		}

		/// <summary>
		/// Starts the tutorial unless it is already running.
		/// </summary>
		public void RunTutorial()
		{
			if (!_tutorialRunning)
			{
				StartCoroutine(TutorialRoutine());
			}
		}

		/// <summary>
		/// Step 0 begins with StartTutorial, each later one with SetUpNextTutorialStep, and a step
		/// ends once TutorialStepComplete reports it. The connector stays paused throughout; the
		/// next level start unpauses it.
		/// </summary>
		private IEnumerator TutorialRoutine()
		{
			_tutorialRunning = true;
			Paused = true;
			PlatformPanelManager.Instance.isShowTutBar = true;
			_currentTutorialStep = 0;

			// A frame's wait lets the level that the game start opens load first.
			yield return null;

			CallMiniGame("StartTutorial");
			while (true)
			{
				while (!(CallMiniGame("TutorialStepComplete") is bool done && done))
				{
					yield return null;
				}

				_currentTutorialStep++;
				if (_currentTutorialStep >= _tutorialSteps)
				{
					break;
				}
				CallMiniGame("SetUpNextTutorialStep");
			}

			CallMiniGame("TutorialCompletedSuccessfully");
			PlatformPanelManager.Instance.SetTutorialComplete();
			PlatformPanelManager.Instance.isShowTutBar = false;
			_tutorialRunning = false;
		}

		private object CallMiniGame(string methodName)
		{
			MethodInfo method = MiniGameManager.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null)
			{
				Debug.LogError("TalnetroGameConnector - the mini-game has no " + methodName);
				return null;
			}
			return method.Invoke(MiniGameManager, null);
		}
	}
}
