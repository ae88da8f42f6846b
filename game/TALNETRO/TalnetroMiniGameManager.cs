using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO
{
	/// <summary>
	/// The platform's side of a mini-game: Scene's panel buttons reach the virtuals below while the
	/// mini-game is enabled; it keeps the score, awards and credits tickets, shows game over and
	/// sends score and progress to the backend.
	/// </summary>
	public abstract class TalnetroMiniGameManager : MonoBehaviour
	{
		protected TalnetroGameConnector _talnetroGameConnector;

		/// <summary>
		/// The ExclusiveTicketEvent id whose ticket count each score credit is worth.
		/// </summary>
		protected string _pureScoreTicketEvent;
		protected bool _allowBannerAds;
		protected EncryptedGameVariable _scoreEventFactor = new EncryptedGameVariable(ENCRYPTTYPE.FLOAT);
		protected EncryptedGameVariable _score = new EncryptedGameVariable(ENCRYPTTYPE.INT);
		protected bool _gameOver;
		protected int _currentCharacterIndex;

		// The game over panel's header: its title and one star object per star, set in the scene.
		[SerializeField] protected Text _gameOverTitle;
		[SerializeField] protected GameObject[] _gameOverStars;

		public bool TutorialComplete
		{
			get
			{
				return PlatformPanelManager.Instance.IsTutorialComplete();
			}
		}

		protected void Awake()
		{
			_talnetroGameConnector = TalnetroGameConnector.Instance;
			_talnetroGameConnector.MiniGameManager = this;
			_currentCharacterIndex = (int)PlayerProfile.currentCharacter;
		}

		protected void OnEnable()
		{
			Scene.onStartGame += StartGame;
			Scene.onRestart += RestartGame;
			Scene.onPause += PauseGame;
			Scene.onQuitGame += QuitGame;
			Scene.onLevelList += ShowLevelMenu;
			Scene.onRetryLevel += RetryLevel;
			Scene.onNextLevel += NextLevel;
		}

		protected void OnDisable()
		{
			Scene.onStartGame -= StartGame;
			Scene.onRestart -= RestartGame;
			Scene.onPause -= PauseGame;
			Scene.onQuitGame -= QuitGame;
			Scene.onLevelList -= ShowLevelMenu;
			Scene.onRetryLevel -= RetryLevel;
			Scene.onNextLevel -= NextLevel;
		}

		/// <summary>
		/// The game scene opens with no panel over it; an incomplete tutorial starts to run.
		/// </summary>
		public virtual void StartGame()
		{
			_gameOver = false;
			PlatformPanelManager.Instance.SwitchScene(SCENE.GAME, PANEL.NONE);
			if (!TutorialComplete)
			{
				_talnetroGameConnector.RunTutorial();
			}
		}

		public virtual void RestartGame()
		{
			StartGame();
		}

		/// <summary>
		/// Pausing opens the pause panel; resuming closes it, and unpauses the connector only once
		/// the tutorial is complete.
		/// </summary>
		public virtual void PauseGame(bool isPause)
		{
			if (isPause)
			{
				_talnetroGameConnector.Paused = true;
				PanelManager.Instance.OpenPanel(PANEL.PAUSE);
			}
			else
			{
				if (TutorialComplete)
				{
					_talnetroGameConnector.Paused = false;
				}
				if (PanelManager.Instance.type == PANEL.PAUSE)
				{
					PanelManager.Instance.OpenPanel(PANEL.NONE);
				}
			}
		}

		// The panel buttons below leave the panel they were pressed on.
		public virtual void QuitGame()
		{
			PanelManager.Instance.OpenPanel(PANEL.NONE);
		}

		public virtual void ShowLevelMenu()
		{
			PanelManager.Instance.OpenPanel(PANEL.NONE);
		}

		public virtual void RetryLevel()
		{
			PanelManager.Instance.OpenPanel(PANEL.NONE);
		}

		public virtual void NextLevel()
		{
			PanelManager.Instance.OpenPanel(PANEL.NONE);
		}

		public virtual void ForceGameSelectionScene()
		{
			PlatformPanelManager.Instance.SwitchScene(SCENE.GAME, PANEL.NONE);
		}

		/// <summary>
		/// A new game: no game over yet, the score back to 0.
		/// </summary>
		public void PlayGame()
		{
			_gameOver = false;
			_score.EncryptedVariable = "0";
		}

		public virtual void GameOver()
		{
			_gameOver = true;
			PanelManager.Instance.OpenPanel(PANEL.GAMEOVER);
		}

		public virtual void SetAchievementData()
		{
			PlatformDebugConsole.Print("SetAchievementData " + MiniGameProperties.Instance.AchievementData);
		}

		public void IncreaseScore(int value)
		{
			_score.EncryptedVariable = string.Empty + (_score.GetDecryptedInt + value);
		}

		/// <summary>
		/// The title shows the win or loss and the stars show the star score (0 to 1), e.g. 2 of 3
		/// stars for 0.67.
		/// </summary>
		public void UpdateGameOverHeader(bool isWin, float starScore)
		{
			if (_gameOverTitle != null)
			{
				_gameOverTitle.text = isWin ? "Level Complete!" : "Level Failed";
			}
			if (_gameOverStars != null)
			{
				int shown = Mathf.RoundToInt(starScore * _gameOverStars.Length);
				for (int i = 0; i < _gameOverStars.Length; i++)
				{
					_gameOverStars[i].SetActive(i < shown);
				}
			}
		}

		/// <summary>
		/// Each credit is worth the score event's tickets times the score event factor. The game
		/// over panel's TotalScore shows score and tickets and applies the booster; its allTickets
		/// are credited.
		/// </summary>
		public void AwardScoreTickets(int credits)
		{
			long tickets = (long)(credits * ExclusiveTicketEvent.Events[_pureScoreTicketEvent] * _scoreEventFactor.GetDecryptedFloat);
			TotalScore totalScore = PanelManager.Instance.GetPanel(PANEL.GAMEOVER).GetComponentInChildren<TotalScore>(true);
			if (totalScore != null)
			{
				totalScore.Init(_score.GetDecryptedInt, tickets);
				tickets = totalScore.allTickets;
			}
			ScoreManager.Instance.AddCredit(ExclusiveConstants.MINIGAME_NAME, _pureScoreTicketEvent, tickets);
		}

		/// <summary>
		/// Credits the event's tickets, times an active booster's influence; with showEffect the
		/// touch effect plays where it was earned.
		/// </summary>
		public void AwardTicketEvent(string eventID, Vector3 screenPos, bool showEffect)
		{
			long tickets = ExclusiveTicketEvent.Events[eventID];
			Booster booster = BoosterManager.Instance.ActiveBooster;
			if (booster != null && booster.Type != BoosterType.NULL)
			{
				tickets *= booster.Influence;
			}
			ScoreManager.Instance.AddCredit(ExclusiveConstants.MINIGAME_NAME, eventID, tickets);
			if (showEffect)
			{
				ForegroundManager.Instance.PlayTouchEffectAtPosition(screenPos);
			}
		}

		/// <summary>
		/// Sends score and progress; the progress the server keeps comes back as the achievement
		/// data.
		/// </summary>
		protected IEnumerator End(int score, string progress)
		{
			bool finished = false;
			NetworkCommunication.Instance.SubmitScore(score, progress, (success, serverProgress) =>
			{
				if (success && !string.IsNullOrEmpty(serverProgress))
				{
					MiniGameProperties.Instance.AchievementData = serverProgress;
					SetAchievementData();
				}
				finished = true;
			});

			while (!finished)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Interaction belongs to the game while it is neither paused, over nor under a panel.
		/// </summary>
		public bool InteractionAllowed()
		{
			return !_talnetroGameConnector.Paused && !_gameOver && PanelManager.Instance.type == PANEL.NONE;
		}

		/// <summary>
		/// The game has priority over the platform's buttons while the game scene shows.
		/// </summary>
		public bool GameHasPriority()
		{
			return PlatformPanelManager.Instance.currentScene == SCENE.GAME;
		}

		public void ShowInGameVideoAd()
		{
			StartCoroutine(PlayInGameVideoAd());
		}

		/// <summary>
		/// The ad backdrop shows while the rewarded video plays; once it is watched the app bonus
		/// credit is asked for and the mini-game's ActionAfterInGameVideo runs.
		/// </summary>
		private IEnumerator PlayInGameVideoAd()
		{
			TalnetroAdForeground adForeground = ForegroundManager.Instance.adForeground;
			adForeground.gameObject.SetActive(true);
			adForeground.Show();

			bool watched = false;
			RewardedVideoAd.Show(() => watched = true);
			while (!watched)
			{
				yield return null;
			}

			adForeground.Hide();
			PlatformOfferRewardsManager.Instance.CallForCurrentAppRewardCredit();
			SendMessage("ActionAfterInGameVideo");
		}
	}
}
