/*
 * Tracks the player's lives in PlayerPrefs, capped at MAX_LIVES, and regains them over a fixed
 * interval. Whenever lives are below the cap, BeginTimer stores a start timestamp if none exists
 * and runs TimerRoutine. TimerRoutine broadcasts the countdown text each frame until the interval
 * passes. TimerComplete then adds one life per whole interval elapsed and restarts the timer with
 * the leftover seconds. Lives and timer text reach the UI only through the "SetLives" and
 * "SetLivesTimer" messages. For the video offer, levelToStart holds the chosen level between the
 * popup and OnWatchedVideoForLife.
 */
using System.Collections;
using System;
using System.Text;
using System.Globalization;
using UnityEngine;
using TALNETRO;
using Random = UnityEngine.Random;
using Facebook.Unity;

public class LifeManager : Singleton<LifeManager>
{
    public const int MAX_LIVES = 5;

    /// <summary>
    /// Interval per regained life, kept as a string because Start loads it into the encrypted
    /// variable.
    /// </summary>
    private const string DURATION = "600"; //10 min in seconds

    /// <summary>
    /// Set in Start before BeginTimer, then read through GetDecryptedInt on every frame of the
    /// countdown.
    /// </summary>
    private EncryptedGameVariable duration;
    private Coroutine timerRoutine;

    /// <summary>
    /// Level the player asked to start when offered a video; -1 means none, and
    /// OnWatchedVideoForLife only starts a level when this is above 0.
    /// </summary>
    private int levelToStart = -1;

    #region Accessors
    public int Lives {
            get
            {
                // With no saved key the setter stores MAX_LIVES first, so a new player starts with
                // full lives.
                if(!PlayerPrefs.HasKey("Lives"))
                {
                    Debug.Log("LifeManager::Lives First time playing, get max lives");
                    Lives = MAX_LIVES;
                }

                return PlayerPrefs.GetInt("Lives");
            }
            private set
            {
                // Values at or above the cap are clamped, and the regen timestamp is cleared so a
                // full player has no interval left to resume.
                if(value >= MAX_LIVES)
                {
                    PlayerPrefs.SetInt("Lives", MAX_LIVES);
                    PlayerPrefs.SetString("LifeTimestamp", string.Empty);
                }
                else
                {
                    PlayerPrefs.SetInt("Lives", value);
                }


                PlayerPrefs.Save();

                // Re-reads the getter, so listeners receive the clamped value; for example,
                // setting 7 broadcasts 5.
                Messenger.Broadcast("SetLives", Lives);
            }
        }

    private void Start()
    {
        duration = new EncryptedGameVariable(ENCRYPTTYPE.INT);
        duration.EncryptedVariable = DURATION;
        BeginTimer();

        Messenger.Broadcast("SetLives", Lives);
    }

    /// <summary>
    /// secondsElapsed back-dates the new start time so that leftover time from the previous
    /// interval carries over.
    /// </summary>
    private void BeginTimer(int secondsElapsed = 0)
    {
        if(Lives < MAX_LIVES)
        {
            string timestamp = PlayerPrefs.GetString("LifeTimestamp");

            // An existing timestamp means an interval is already in progress, for example one
            // saved before the app closed, so it is kept and the countdown resumes from it.
            if(string.IsNullOrEmpty(timestamp))
            {
                DateTimeOffset now = DateTimeOffset.Now;
                now -= TimeSpan.FromSeconds(secondsElapsed);

                Debug.Log("LifeManager::BeginTimer Reset timer");
                // Saved in the invariant culture, which TimerRoutine parses it back with.
                PlayerPrefs.SetString("LifeTimestamp", now.ToString(CultureInfo.InvariantCulture));
                PlayerPrefs.Save();
            }else{
                Debug.Log("LifeManager::BeginTimer Continuing previous timer");
            }

            // Stopping the old coroutine keeps a single countdown running after repeated calls.
            if(timerRoutine != null)
                StopCoroutine(timerRoutine);

            timerRoutine = StartCoroutine(TimerRoutine());
        }else{
            Debug.Log("LifeManager::BeginTimer Lives maxed out");
            SetTimeText("FULL");
            return;
        }
    }

    private IEnumerator TimerRoutine()
    {
        // The loop runs until more than one interval has passed since the stored start; if the app
        // was closed for longer, the loop exits at once and TimerComplete credits every whole
        // interval missed.
        DateTimeOffset startTime = DateTimeOffset.Parse(PlayerPrefs.GetString("LifeTimestamp"), CultureInfo.InvariantCulture);

        TimeSpan timePassed = DateTimeOffset.Now - startTime;
        while(timePassed.TotalSeconds <= duration.GetDecryptedInt)
        {
            timePassed = DateTimeOffset.Now - startTime;
            RefreshLabel(timePassed);
            yield return null;
        }

        TimerComplete(timePassed);
    }

    private void RefreshLabel(TimeSpan timePassed)
    {
        StringBuilder sb = new StringBuilder();

        // Counts down as interval minus elapsed; for example, 130 s elapsed of 600 leaves 470 s,
        // which shows as 7M 50S.
        TimeSpan countUpFrom = new TimeSpan(0,0, duration.GetDecryptedInt);

        TimeSpan currentTime = countUpFrom - timePassed;

        // Shows the two largest units, with the smaller one zero-padded; under a minute, only
        // seconds are shown.
        if(currentTime.Hours > 0)
        {
            sb.AppendFormat("{0}<size=60%>H</size> {1}<size=60%>M</size>", currentTime.Hours, currentTime.Minutes.ToString("00"));
        }else if(currentTime.Minutes > 0){
            sb.AppendFormat("{0}<size=60%>M</size> {1}<size=60%>S</size>", currentTime.Minutes, currentTime.Seconds.ToString("00"));
        }else{
            sb.AppendFormat("{0}<size=60%>S</size>", currentTime.Seconds.ToString());
        }
        SetTimeText(sb.ToString());
    }

    private void TimerComplete(TimeSpan timePassed)
    {
        // Clearing the timestamp first makes BeginTimer below write a fresh one instead of
        // resuming the finished interval.
        PlayerPrefs.SetString("LifeTimestamp", string.Empty);
        PlayerPrefs.Save();

        if(timerRoutine != null)
        {
            StopCoroutine(timerRoutine);
            timerRoutine = null;
        }

        // Example: 1450 s passed with a 600 s interval gives times 2 and remainder 250, so two
        // lives are added and the next interval starts 250 s in.
        int times = ((int)timePassed.TotalSeconds/duration.GetDecryptedInt);
        int remainder = ((int)timePassed.TotalSeconds % duration.GetDecryptedInt);
        Debug.LogFormat("LifeManager::TimerComplete TIMER ENDED {0} times", times);

        // The setter clamps at MAX_LIVES, so intervals beyond the cap add nothing.
        Lives = Lives + times;

        // If lives are now full, BeginTimer only shows FULL and starts no coroutine.
        BeginTimer(remainder);
        if(Lives >= MAX_LIVES)
        {
            SetTimeText("FULL");
        }
    }

    private void SetTimeText(string text)
    {
        Messenger.Broadcast<string>("SetLivesTimer", text);
    }
    #endregion

    public void LoseLife()
    {
        // At zero lives nothing changes and no timer restarts.
        if(Lives > 0)
        {
            Lives--;
            // If no timestamp is stored, this starts a fresh interval; if one is stored, that
            // interval continues.
            BeginTimer();
        }
    }

    /// <summary>
    /// Adds a single life; on reaching the cap, the setter clears the timestamp and the countdown
    /// here is stopped.
    /// </summary>
    public void GainLife(int value = 1)
    {
        if(Lives < MAX_LIVES)
        {
            Debug.Log("LIFE GAINED");
            Lives++;

            if(Lives >= MAX_LIVES)
            {
                if(timerRoutine != null)
                    StopCoroutine(timerRoutine);
                SetTimeText("FULL");
            }         
        }
    }

    public void ConfirmWatchVideoForLife(int lvl)
    {
        // Offers the video only below the cap; choosing No clears levelToStart and returns to the
        // map if the map is not already showing.
        if(Instance.Lives < MAX_LIVES)
        {
            ForegroundManager.Instance.OpenPopup2Btn(TALNETRO.POPUP.SIMPLE_DIALOG, "Watch a short video for another life?", "Get more lives", "Yes", "No", (obj) =>
            {
                // Saved before the ad so that OnWatchedVideoForLife can launch this level
                // afterwards.
                levelToStart = lvl;
                WatchVideoForLife();
            }, (obj) => 
            {
                levelToStart = -1;

                if(!Singleton<JuicyManager>.Instance.Map.activeInHierarchy)
                Singleton<JuicyManager>.Instance.talnetroManager.ShowMap();
            }, TextAnchor.UpperCenter);
        }else{
            levelToStart = -1;
            ForegroundManager.Instance.OpenPopup1Btn(TALNETRO.POPUP.SIMPLE_DIALOG, "Your lives are full!", "Max Lives", "OK", null, TextAnchor.UpperCenter);
        }
    }

    private void WatchVideoForLife()
    {
        // Without a network the request is dropped: a notice is shown, the map returns and the
        // remembered level is cleared.
        if(NetworkListener.Instance.AbleToConnectWithNetwork(false))
        {
            TalnetroGameConnector.Instance.MiniGameManager.ShowInGameVideoAd();
        }else{
            ForegroundManager.Instance.OpenPopupSpecial(POPUP.NO_INTERNET, Constants.GetSpecialInfo("no_internet"), null, null, null, null, TextAnchor.UpperCenter);
            Singleton<JuicyManager>.Instance.talnetroManager.ShowMap();
            levelToStart = -1;
        }
    }

    public void OnWatchedVideoForLife()
    {
        Debug.Log("WATCHED VIDEO FOR LIFE");
        Instance.GainLife();

        // Level numbers at or below 0, including the -1 marker, fall back to the map.
        if(levelToStart > 0)
        {
            Singleton<JuicyManager>.Instance.TryStartLevel(levelToStart);
            levelToStart = -1;
        }else{
            Singleton<JuicyManager>.Instance.ShowMap();
        }
    }
}
