/*
 * Switches the game between the level map and a running level, and tracks the current state and
 * level number. On start it fades in from black, loads saved data only when a saved string exists,
 * and places the map character; ShowMap repeats these map steps later. A level starts only while
 * lives remain; otherwise the life manager is asked to offer a video. Quality messages set
 * anti-aliasing.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using TALNETRO;

public class JuicyManager : Singleton<JuicyManager>
{
    public enum State
    {
        GAME,
        MAP
    }
    
    public const int MAX_LEVELS = 100;

    public State CurrentState { get; private set; }

    public int CurrentLevel { get; private set; }
    
    public TALNETRO.MiniGame.GameManager talnetroManager;

    public GameObject Map;
    public GameObject Game;

    public Sprite[] perfectStars;
    public Sprite[] normalStars;
    
    [SerializeField]
    private SpriteRenderer fade;

    protected override void Awake()
    {
        base.Awake();
        CurrentState = State.MAP;

        // The listener is registered in Awake, before this object's Start runs.
        Messenger.AddListener<QualitySetting>("OnSetQuality", OnSetQuality);
    }

    // Start is called before the first frame update
    IEnumerator Start()
    {
        // The fade begins fully black, and its alpha tweens to 0 over 3 seconds while loading goes
        // on, because the tween is not awaited.
        fade.color = Color.black;
        DOTween.ToAlpha(() => fade.color, c => fade.color = c, 0, 3);

        yield return null;

        yield return new WaitForSeconds(0.1f);
        
        string deviceData = PlayerPrefs.GetString(talnetroManager.GetSaveKey());
        // A missing or empty save string skips LoadData entirely.
        if (!string.IsNullOrEmpty(deviceData))
        {
            talnetroManager.LoadData(false);
        }
        
        Singleton<MapCharacter>.Instance.SetCharacter((int)PlayerProfile.currentCharacter);
        Singleton<MapCharacter>.Instance.MoveToLevel();
        
        Singleton<LevelsMap>.Instance.Reset();
    }
    
    private void OnSetQuality(QualitySetting setting)
    {
        switch (setting)
        {
            case QualitySetting.HIGH:
                // HIGH, MEDIUM and LOW map to 2, 1 and 0; any other value leaves anti-aliasing
                // unchanged.
                QualitySettings.antiAliasing = 2;
                break;
            
            case QualitySetting.MEDIUM:
                QualitySettings.antiAliasing = 1;
                break;
            
            case QualitySetting.LOW:
                QualitySettings.antiAliasing = 0;
                break;
        }
    }

    /// <summary>
    /// Try to start a level.
    /// If player doesn't have lives, then
    /// watch a video
    /// </summary>
    public void TryStartLevel(int lvl)
    {
        if (Singleton<LifeManager>.Instance.Lives > 0)
        {
            StartLevel(lvl);
        }
        else
        {
            // With zero lives no level starts here; lvl is passed on to the video confirmation.
            Singleton<LifeManager>.Instance.ConfirmWatchVideoForLife(lvl);
        }
    }

    public void StartLevel(int lvl)
    {
        // Any level below 1, such as 0, returns to the map instead of loading.
        if (lvl < 1)
        {
            ShowMap();
            return;
        }
        
        // The connector is unpaused only once the tutorial is complete; otherwise its paused state
        // is left as it was.
        if (PlatformPanelManager.Instance.IsTutorialComplete())
        {
            TalnetroGameConnector.Instance.Paused = false;
        }
        
        // CurrentLevel and State already hold the new values when PlayGame and LoadLevel run.
        this.CurrentLevel = lvl;
        CurrentState = State.GAME;

        talnetroManager.PlayGame();
        
        Map.gameObject.SetActive(false);
        Game.gameObject.SetActive(true);
        Singleton<LevelManager>.Instance.LoadLevel(lvl);
    }
    
    public void ShowMap()
    {
        CurrentState = State.MAP;
        
        Map.gameObject.SetActive(true);
        Game.gameObject.SetActive(false);

        Singleton<MapCharacter>.Instance.SetCharacter((int)PlayerProfile.currentCharacter);
        Singleton<MapCharacter>.Instance.MoveToLevel();
        
        Singleton<LevelsMap>.Instance.Reset();
        
        // The level timer is stopped when returning to the map.
        Singleton<LevelManager>.Instance.StopTimer();

    }

    [ContextMenu("Unlock All Levels")]
    public void UnlockAllLevels()
    {
        var builder = new System.Text.StringBuilder();
        // Builds one "0" per level, 100 characters for MAX_LEVELS = 100, and stores it under the
        // save key, replacing any saved string.
        for (int level = 1; level <= MAX_LEVELS; level++)
        {
            builder.Append("0");
        }
        
        PlayerPrefs.SetString(talnetroManager.GetSaveKey(), builder.ToString());
        talnetroManager.ForceGameSelectionScene();
    }
}
