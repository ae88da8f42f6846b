/*
 * Adapts the shared mini-game manager to a level-map game. It sets scoring values on Awake and
 * OnEnable, and routes start, quit, restart and level navigation either to the map or to
 * JuicyManager level starts. On game over it records stars, unlocks the next level, saves progress
 * and awards credits. Progress is a string holding one star-count digit per unlocked level, stored
 * in PlayerPrefs under a per-user key. LoadData chooses between that string and the server's
 * achievement data, first by length and then by star total, and applies the result to LevelsMap.
 * Tutorial progress is a bool per step, set by coroutines that wait for a tap or for a
 * MatchedJellies message.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;
using UnityEngine.Analytics;


namespace TALNETRO.MiniGame
{
    public class GameManager : TalnetroMiniGameManager
    {
        /// <summary>
        /// Set by MatchedJellies and polled each frame by WaitForMatch.
        /// </summary>
        private bool matched;

        public EncryptedGameVariable tilesOnBoard = new EncryptedGameVariable(ENCRYPTTYPE.INT);
        public EncryptedGameVariable hintsUsed    = new EncryptedGameVariable(ENCRYPTTYPE.INT);
        public EncryptedGameVariable timeUsed     = new EncryptedGameVariable(ENCRYPTTYPE.FLOAT);

        /// <summary>
        /// Scoring constants set from strings in Awake; of these, GameOver reads pointsPerStar and
        /// _juicyScoreDividend.
        /// </summary>
        private EncryptedGameVariable pointsPerTile           = new EncryptedGameVariable(ENCRYPTTYPE.INT);
        private EncryptedGameVariable pointPenatlyPerHint     = new EncryptedGameVariable(ENCRYPTTYPE.INT);
        private EncryptedGameVariable minimumPointsPerGame    = new EncryptedGameVariable(ENCRYPTTYPE.INT);
        private EncryptedGameVariable _juicyScoreDividend     = new EncryptedGameVariable(ENCRYPTTYPE.FLOAT);
        private EncryptedGameVariable pointsPerStar           = new EncryptedGameVariable(ENCRYPTTYPE.INT);

        /// <summary>
        /// Indexed by tutorial step, so only steps 0 to 19 are valid; a larger step from the
        /// connector throws IndexOutOfRangeException.
        /// </summary>
        bool[] tutorialSteps = new bool[20];

        /// <summary>
        /// Set Event Ticket ID, configure banner ad Display
        /// </summary>
        void Awake()
        {
            // base.Awake runs first, so the values assigned after it are the ones left in place.
            base.Awake();

            _pureScoreTicketEvent = "GameJuicyJelly-ScoreEvent";
            _allowBannerAds       = false;

            pointsPerTile.EncryptedVariable        = "100";
            pointPenatlyPerHint.EncryptedVariable  = "50";
            minimumPointsPerGame.EncryptedVariable = "100";
            pointsPerStar.EncryptedVariable        = "5";
            // Concatenating with string.Empty stores the float as its text form, "200".
            _juicyScoreDividend.EncryptedVariable  = string.Empty + 200f;
          
        }

        /// <summary>
        /// Set Event Ticket ID, configure banner ad Display
        /// </summary>
        void OnEnable()
        {
            // The score factor is set before base.OnEnable and the other values after it;
            // pointsPerStar is not reassigned here and keeps its Awake value.
            _scoreEventFactor.EncryptedVariable    = "1.0";
            base.OnEnable();
            _pureScoreTicketEvent                  = "GameJuicyJelly-ScoreEvent";
            _allowBannerAds                        = false;
            pointsPerTile.EncryptedVariable        = "100";
            pointPenatlyPerHint.EncryptedVariable  = "50";
            minimumPointsPerGame.EncryptedVariable = "100";
            _juicyScoreDividend.EncryptedVariable  = string.Empty + 200f;
        }

        void OnDisable ()
        {
            _scoreEventFactor.EncryptedVariable = "1.0";
            base.OnDisable();
        }

        public bool TutorialStepComplete()
        {
            // True only once the coroutine for this step has finished, including its 0.2 s wait.
            int curStep = _talnetroGameConnector.GetCurrentTutorialStep();
            return tutorialSteps[curStep];
        }

        public void MainMenuUpdateEffect()
        {

        }

        public void ForceGameFeaturesForTutorial()
        {
           
        }

        public void SetUpNextTutorialStep()
        {
            int curStep = _talnetroGameConnector.GetCurrentTutorialStep();

            // Step 2 completes on a jelly match; every other step completes on a tap release.
            if(curStep == 2)
            {
                StartCoroutine(WaitForMatch(curStep));
            }
            else
            {
                StartCoroutine(WaitForTutorialTap(curStep));
            }
        }

        public void StartTutorial()
        {
            // A fresh array, so no flag from an earlier run counts as done.
            tutorialSteps = new bool[20];
            if(TutorialComplete == false)
            {
                RectTransform rect = LevelManager.Instance.movesText.GetComponent<RectTransform>();
                if(rect != null)
                {
                    // Moves the moves text to (39, 89) during the tutorial;
                    // TutorialCompletedSuccessfully puts it back at (39, 25).
                    rect.anchoredPosition = new Vector2(39, 89);
                }
               
                StartCoroutine(WaitForTutorialTap(0));
            }
        }

        public void GameUpdate()
        {
            if(InteractionAllowed())
            {

            }
        }

        public void TutorialCompletedSuccessfully()
        {
            tutorialSteps = new bool[20];
            RectTransform rect = LevelManager.Instance.movesText.GetComponent<RectTransform>();
            if(rect != null)
            {
                rect.anchoredPosition = new Vector2(39, 25);
            }
        }

        public override void PauseGame(bool isPause)
        {
            base.PauseGame(isPause);
        }

        public override void StartGame()
        {
            _scoreEventFactor.EncryptedVariable = "1.0";
            _juicyScoreDividend.EncryptedVariable = string.Empty + 200f;
            base.StartGame();
            // Until the platform tutorial is complete, play goes straight to level 1 instead of
            // the map.
            if(!PlatformPanelManager.Instance.IsTutorialComplete())
            {
                 JuicyManager.Instance.StartLevel(1);
            }
            else
            {
                ShowMap();
            }
           
        }

        public override void RestartGame()
        {
            _scoreEventFactor.EncryptedVariable = "1.0";
            // With the platform hidden, a restart shows the level menu, which also shows the map,
            // and base.RestartGame is skipped.
            if(MiniGameProperties.Instance.HidePlatformVisually())
            {
                ShowLevelMenu();
                return;
            }
            base.RestartGame();
        }

        public void NoPlatformQuitGame()
        {
            // Acts only when the platform is hidden, the tutorial is complete and a level is being
            // played; a life is lost only if the game object is active.
            if(MiniGameProperties.Instance.HidePlatformVisually() && TutorialComplete && LevelManager.Instance.gameStatus == GameState.Playing)
            {
                if(JuicyManager.Instance.Game.activeInHierarchy)
                {
                    Debug.Log("Quitting game, lose life");
                    LifeManager.Instance.LoseLife();
                }
                ShowMap();
            }
        }
        public override void QuitGame()
        {
            base.QuitGame();
            // Checked after base.QuitGame, so the life is lost only if the game object is still
            // active at that point.
            if(JuicyManager.Instance.Game.activeInHierarchy)
            {
                Debug.Log("Quitting game, lose life");
                LifeManager.Instance.LoseLife();
            }
            ShowMap();
        }

        public override void ShowLevelMenu()
        {      
            base.ShowLevelMenu();
            ShowMap();
        }

        public void ShowMap()
        {
            // Reloads level state from saved or server data so the map shows current stars and
            // locks.
            LoadData(true);
            JuicyManager.Instance.ShowMap();
        }

        public override void RetryLevel()
        {
            base.RetryLevel();
            JuicyManager.Instance.TryStartLevel(JuicyManager.Instance.CurrentLevel);
        }

        public override void NextLevel()
        {
            // A null result means there is no level after the current one, so the level menu is
            // shown instead.
            MapLevel nextMapLevel = LevelsMap.Instance.GetLevel(JuicyManager.Instance.CurrentLevel + 1);
            if(nextMapLevel == null)
            {
                ShowLevelMenu();
                return;
            }

            // After a loss, or when the next level is still locked, the current level is replayed.
            // For example, winning level 4 with level 5 unlocked starts level 5.
            if(nextMapLevel.IsLocked || LevelManager.Instance.gameStatus != GameState.Win)
            {
                base.NextLevel();
                JuicyManager.Instance.TryStartLevel(JuicyManager.Instance.CurrentLevel);
            }
            else
            {
                base.NextLevel();
                JuicyManager.Instance.TryStartLevel(nextMapLevel.Number);
            }
        }

        public override void ForceGameSelectionScene()
        {
            base.ForceGameSelectionScene();
            ShowMap();
        }

        /// <summary>
        /// Call when game is over
        /// </summary>
        public override void GameOver()
        {
            // The _gameOver guard keeps the scoring from running twice, while base.GameOver and
            // the End coroutine run on every call.
            if(_gameOver == false)
            {
                // Reset so that IncreaseScore below leaves the score equal to the star total of
                // all unlocked levels.
                _score.EncryptedVariable = "0";

                //Get Stars
                int stars = LevelManager.Instance.stars;
                MapLevel curLevel = LevelsMap.Instance.GetLevel(JuicyManager.Instance.CurrentLevel);

                // For example, 2 stars give 2/3 ≈ 0.67; more than 3 stars clamp to 1 and also turn
                // on the perfect-stars display.
                float perfScore = (float)stars / 3f;
                if(stars > 3)
                {
                    perfScore = 1;
                }

                UpdateGameOverHeader(LevelManager.Instance.gameStatus == GameState.Win, perfScore);

                PerfectGameOverStars.Instance.SetActive(stars > 3);

                if (LevelManager.Instance.gameStatus == GameState.Win)
                {
                    // Stars are only ever raised, so replaying a level worse keeps its best count.
                    if(curLevel.StarsCount < stars)
                    {
                        curLevel.UpdateState(stars, false);
                    }

                    MapLevel nextLevel = LevelsMap.Instance.GetLevel(JuicyManager.Instance.CurrentLevel + 1);
                    // The analytics event fires only when the next level goes from locked to
                    // unlocked, not when it is replayed.
                    if(nextLevel != null && nextLevel.IsLocked)
                    {
                        nextLevel.UpdateState(0, false);

                        Analytics.CustomEvent("MiniGame_LevelComplete", new Dictionary<string, object>()
                        {
                            { "Level", JuicyManager.Instance.CurrentLevel }
                        });
                    }

                    // Progress is saved only on a win; a loss costs a life and writes nothing.
                    SaveData();
                }
                else
                {
                    LifeManager.Instance.LoseLife();
                }

                //Count Stars
                IEnumerable<MapLevel> unlockedLevels = LevelsMap.Instance.MapLevels.Where(l => l.IsLocked == false);
                int score = 0;
                foreach (MapLevel lvl in unlockedLevels)
                {
                    score += lvl.StarsCount;
                }

                IncreaseScore(score);

                // Reset just before use so the divisor is 200 in this formula.
                _juicyScoreDividend.EncryptedVariable = string.Empty + 200f;

                //Award Ticket for Level
                int credits = stars * pointsPerStar.GetDecryptedInt + (int)(LevelManager.Score.GetDecryptedInt / _juicyScoreDividend.GetDecryptedFloat);
                AwardScoreTickets(credits);
            }
            base.GameOver();
            // The saved string is read after SaveData, so on a win End receives the updated
            // progress.
            StartCoroutine(End(_score.GetDecryptedInt, PlayerPrefs.GetString(GetSaveKey())));
        }

        public void GameOverCleanUp()
        {
            LevelManager.Instance.ClearGameOnGameOver();
        }

        /// <summary>
        /// Increase the score by the given value
        /// </summary>
        /// <param name="value">Integer representing what to change the score by</param>
        public void IncreaseScore(int value = 1, Vector3 tilePosition = new Vector3())
        {
            // tilePosition is not passed on; only the amount reaches the base score.
            base.IncreaseScore(value);
        }

        public void AwardTickets(int points, Vector3 pos = new Vector3())
        {
        }

        public void CharacterChanged()
        {
            // Casts the profile's character enum to an index and applies it to the map character.
            _currentCharacterIndex = (int)PlayerProfile.currentCharacter;
            MapCharacter.Instance.SetCharacter(_currentCharacterIndex);
        }

        /// <summary>
        /// Adds bonus tickets by passing a screen position.
        /// </summary>
        /// <param name="screenPos">Screen position.</param>
        public void AwardTicketBonus(Vector3 screenPos)
        {
            AwardTicketEvent("GameJuicyJelly-TicketEvent", screenPos, true);
        }

        public void ActionAfterInGameInterstitial()
        {
           
        }

        public void ActionAfterInGameVideo()
        {
            LifeManager.Instance.OnWatchedVideoForLife();          
        }

        public void AwardSpecialCurrency()
        {
          
        }

        public void UsedHint()
        {
            // Decrypts, adds one and stores the result back as text.
            hintsUsed.EncryptedVariable = string.Empty + (hintsUsed.GetDecryptedInt + 1);
        }  

        void OnWatchedVideoForEnergy()
        {
           
        }

        /// <summary>
        /// Walks levels from 1 and appends each star count until the first locked level. For
        /// example, unlocked levels with 3, 2 and 0 stars give "320". LoadData reads one character
        /// per level, so each count must be a single digit.
        /// </summary>
        void SaveData()
        {
            StringBuilder stringBuilder = new StringBuilder();
            for(int i = 1; i <= JuicyManager.MAX_LEVELS; i++)
            {
                MapLevel level = LevelsMap.Instance.GetLevel(i);
                if(level.IsLocked == false)
                {
                    stringBuilder.Append(level.StarsCount);
                }
                else
                {
                    break;
                }
            }
            PlayerPrefs.SetString(GetSaveKey(), stringBuilder.ToString());
        }

        public string GetSaveKey()
        {
            // Progress is stored per user under "bbsd_" followed by the stored user ID.
            string userID = PlayerPrefs.GetString("BigTimeUserID");
            return string.Format("bbsd_{0}",userID);
        }

        public void LoadData(bool canSave = true)
        {
            bool useServerData = false;
            string dataToLoad = string.Empty;
            string serverData = MiniGameProperties.Instance.AchievementData;
            string savedData = PlayerPrefs.GetString(GetSaveKey());
            // With neither source present, level 1 is given 0 stars and saved, and the recursive
            // call then reads the string SaveData just wrote.
            if(string.IsNullOrEmpty(savedData) && string.IsNullOrEmpty(serverData))
            {
                MapLevel level = LevelsMap.Instance.GetLevel(1);
                level.UpdateState(0);
                SaveData();
                LoadData();
                return;
            }
          
            // The server copy wins only when IsServerDataNewer says so; ties keep the device copy.
            if(IsServerDataNewer(serverData, savedData))
            {
                dataToLoad = serverData;
                useServerData = true;
            }
            else
            {
                dataToLoad = savedData;
            }

            int lastIndex = 0;
           
            for(int i = 0; i < dataToLoad.Length; i++)
            {
                // Character i is the star count of level i + 1, so "320" gives level 1 three
                // stars, level 2 two and level 3 none. int.Parse throws FormatException on a
                // non-digit.
                int starCount = int.Parse(dataToLoad[i].ToString());
                lastIndex = i+1;
                MapLevel level = LevelsMap.Instance.GetLevel(lastIndex);
                if(level != null)
                {
                    level.UpdateState(starCount);  
                }
                else
                {
                    Debug.LogError("Level " + lastIndex + " was not found");
                }              
            }

            // After the loop lastIndex equals the string length, so for "320" it moves from 3 to 4
            // and levels 4 through MAX_LEVELS are locked with 0 stars.
            lastIndex++;

            for(; lastIndex <= JuicyManager.MAX_LEVELS; lastIndex++)
            {
                MapLevel level = LevelsMap.Instance.GetLevel(lastIndex);
                level.UpdateState(0, true);               
            }

            // The server copy is written to PlayerPrefs only when it was chosen and canSave allows
            // it.
            if(canSave && useServerData)
            {
                SaveData();
            }
        }

        IEnumerator WaitForTutorialTap(int step)
        {
            Debug.Log("Waiting for tap");
            // GetMouseButtonUp is true only on the frame the button is released, so the loop polls
            // once per frame until then.
            while(Input.GetMouseButtonUp(0) == false)
            {
                yield return null;
            }
            // The short delay keeps the step from reading as complete on the same frame as the
            // tap.
            yield return new WaitForSeconds(.2f);
            tutorialSteps[step] = true;
            Debug.LogFormat("FINISHED STEP {0}", step);
        }

        IEnumerator WaitForMatch(int step)
        {
            matched = false;
            Debug.Log("Waiting for match");
            // Listener is removed once matched so later matches do not touch the flag; one left by
            // a wait that was stopped is removed first so it is never registered twice.
            Messenger.RemoveListener("MatchedJellies", MatchedJellies);
            Messenger.AddListener("MatchedJellies", MatchedJellies);

            do
            {
                yield return null;
            }
            while(matched == false);

            Messenger.RemoveListener("MatchedJellies", MatchedJellies);

            yield return new WaitForSeconds(.2f);
            tutorialSteps[step] = true;
            Debug.LogFormat("FINISHED STEP {0}", step);
        }

        void MatchedJellies()
        {
            matched = true;
        }

        bool IsServerDataNewer(string server, string device)
        {
            // A longer server string means more levels unlocked and counts as newer, while a
            // shorter one loses whatever its stars. At equal length the star sums decide; for
            // example, "32" beats "31" because 5 > 4. Non-digits are skipped here, unlike in
            // LoadData.
            if(server.Length > device.Length) return true;

            if(device.Length == server.Length)
            {
                int totalServerStars = 0;
                int totalDeviceStars = 0;
                foreach(char c in server)
                {
                    int curStar = 0;
                    if(int.TryParse(c.ToString(), out curStar))
                    {
                        totalServerStars+=curStar;
                    }
                }

                foreach(char c in device)
                {
                    int curStar = 0;
                    if(int.TryParse(c.ToString(), out curStar))
                    {
                        totalDeviceStars+=curStar;
                    }
                }

                Debug.LogFormat("Server {0}. Device {1}", totalServerStars, totalDeviceStars);
                if(totalServerStars > totalDeviceStars)
                {
                    return true;
                }
            }
           
            return false;
        }

        public override void SetAchievementData()
        {
            base.SetAchievementData();
            // Reloads right after the base stores new achievement data, so the map reflects it.
            LoadData();
        }
    }
}
