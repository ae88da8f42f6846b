using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using TALNETRO;

/// <summary>
/// One entry of Resources/Levels.json. amount is moves for a MOVES limit and seconds for TIME;
/// stars holds the score of each star in rising order, a fourth one being the perfect star.
/// </summary>
[System.Serializable]
public struct LevelData
{
    public LIMIT limit;
    public int amount;
    public TargetData[] targets;
    public int[] stars;
}

[System.Serializable]
public struct TargetData
{
    public Target type;
    public string sprite;
    public int count;
}

/// <summary>
/// Plays a level: loads its definition, takes the board's matches, counts the limit down and ends
/// the level as a win once every target is reached, or as a loss when moves or time run out.
/// </summary>
public class LevelManager : Singleton<LevelManager>
{
    private const int POINTS_PER_JELLY = 10;

    /// <summary>
    /// Seconds the win banners take before the game over shows.
    /// </summary>
    private const float WIN_BANNERS_TIME = 3f;

    public static EncryptedGameVariable Score = new EncryptedGameVariable(ENCRYPTTYPE.INT);

    /// <summary>
    /// Shows the moves left, or the time left on a TIME level.
    /// </summary>
    public TextMeshProUGUI movesText;

    public GameState gameStatus;
    public int stars;
    public int starsTargetCount;
    public LIMIT limitType;
    public int movesLeft;

    /// <summary>
    /// One per target of a level; those a level does not use are hidden.
    /// </summary>
    [SerializeField]
    private TargetUI[] targetUIs;

    private int targetCount;
    private int[] starScores;
    private float timeLeft;
    private bool timerRunning;
    private Coroutine ending;

    public void LoadLevel(int level)
    {
        LevelData data = JsonConvert.DeserializeObject<LevelData[]>(Resources.Load<TextAsset>("Levels").text)[level - 1];

        StopTimer();

        gameStatus = GameState.Waiting;
        Score.EncryptedVariable = "0";
        stars = 0;
        starScores = data.stars;
        limitType = data.limit;
        movesLeft = data.limit == LIMIT.MOVES ? data.amount : 0;
        timeLeft = data.limit == LIMIT.TIME ? data.amount : 0;

        starsTargetCount = 0;
        targetCount = data.targets.Length;
        List<string> sprites = new List<string>();
        for (int i = 0; i < targetUIs.Length; i++)
        {
            if (i < targetCount)
            {
                TargetData target = data.targets[i];
                targetUIs[i].Set(target.type, target.sprite, target.count);
                sprites.Add(target.sprite);

                if (target.type == Target.STARS)
                {
                    starsTargetCount = target.count;
                }
            }
            else
            {
                targetUIs[i].gameObject.SetActive(false);
            }
        }

        RefreshLimit();

        // The banner describes the first target; it sets Playing when it closes, and only then
        // does the time start to run.
        Singleton<PrePlay>.Instance.Set(data.targets[0].type, sprites);
        Singleton<PrePlay>.Instance.Show();

        timerRunning = limitType == LIMIT.TIME;
    }

    /// <summary>
    /// The board hands on each match: count jellies of one type. Ignored unless Playing.
    /// </summary>
    public void Match(Target type, int count)
    {
        if (gameStatus != GameState.Playing)
        {
            return;
        }

        Messenger.Broadcast("MatchedJellies");

        for (int i = 0; i < count; i++)
        {
            Collect(type);
        }

        Score.EncryptedVariable = string.Empty + (Score.GetDecryptedInt + count * POINTS_PER_JELLY);

        // Each star reached also counts toward a STARS target.
        while (stars < starScores.Length && Score.GetDecryptedInt >= starScores[stars])
        {
            stars++;
            Collect(Target.STARS);
        }

        if (limitType == LIMIT.MOVES)
        {
            movesLeft--;
            RefreshLimit();
        }

        if (TargetsReached())
        {
            Win();
        }
        else if (limitType == LIMIT.MOVES && movesLeft <= 0)
        {
            Lose();
        }
    }

    private void Update()
    {
        if (!timerRunning || gameStatus != GameState.Playing || TalnetroGameConnector.Instance.Paused)
        {
            return;
        }

        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0f)
        {
            timeLeft = 0f;
            RefreshLimit();
            Lose();
            return;
        }

        RefreshLimit();
    }

    /// <summary>
    /// Stops the level: its clock, and a win's pending game over.
    /// </summary>
    public void StopTimer()
    {
        timerRunning = false;
        if (ending != null)
        {
            StopCoroutine(ending);
            ending = null;
        }
    }

    /// <summary>
    /// Whole seconds left, rounded up, as m:ss; e.g. 89.5 s gives "1:30".
    /// </summary>
    public string TimeLeftString()
    {
        int seconds = Mathf.CeilToInt(timeLeft);
        return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }

    /// <summary>
    /// Called after the game over: stops the clock and hides the targets.
    /// </summary>
    public void ClearGameOnGameOver()
    {
        StopTimer();
        for (int i = 0; i < targetUIs.Length; i++)
        {
            targetUIs[i].gameObject.SetActive(false);
        }
    }

    private void Collect(Target type)
    {
        for (int i = 0; i < targetCount; i++)
        {
            targetUIs[i].TargetCollected(type);
        }
    }

    private bool TargetsReached()
    {
        for (int i = 0; i < targetCount; i++)
        {
            if (!targetUIs[i].Completed)
            {
                return false;
            }
        }
        return true;
    }

    private void RefreshLimit()
    {
        if (limitType == LIMIT.TIME)
        {
            movesText.text = TimeLeftString();
        }
        else
        {
            movesText.text = movesLeft.ToString();
        }
    }

    private void Win()
    {
        gameStatus = GameState.Win;
        StopTimer();
        ending = StartCoroutine(WinRoutine());
    }

    private IEnumerator WinRoutine()
    {
        Singleton<PreComplete>.Instance.Show(stars);
        Singleton<LevelComplete>.Instance.Show();

        yield return new WaitForSeconds(WIN_BANNERS_TIME);
        ending = null;
        Singleton<JuicyManager>.Instance.talnetroManager.GameOver();
    }

    private void Lose()
    {
        gameStatus = GameState.Lose;
        StopTimer();
        Singleton<JuicyManager>.Instance.talnetroManager.GameOver();
    }
}
