/*
 * Shows the life count and the regeneration timer text by listening for the "SetLives" and
 * "SetLivesTimer" messages that LifeManager broadcasts.
 */
using TMPro;
using UnityEngine;

public class LifeUI : MonoBehaviour
{
    public TextMeshProUGUI count;
    public TextMeshProUGUI timer;

    private void Awake()
    {
        Messenger.AddListener<int>("SetLives", RefreshCount);
        Messenger.AddListener<string>("SetLivesTimer", ResfreshTimer);
    }

    private void RefreshCount(int value)
    {
        count.text = value.ToString();
    }
    private void ResfreshTimer(string time)
    {
        timer.text = time;
    }
}
