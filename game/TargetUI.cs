/*
 * Shows progress toward one level goal. Set loads the icon from the atlas and resets the count,
 * and TargetCollected counts only Target values that match. RefreshProgress swaps the x/y text for
 * a checkmark once the goal is reached and sets Completed.
 */
using UnityEngine;
using TALNETRO;
using UnityEngine.U2D;
using UnityEngine.UI;
using TMPro;

public class TargetUI : MonoBehaviour
{
    [SerializeField] private SpriteAtlas atlas;
    [SerializeField] private Image icon;
    [SerializeField] private Image checkmark;
    [SerializeField] private TextMeshProUGUI progress;
    private int currentValue;
    private int totalTarget;
    private Target type;

    public bool Completed {get; private set;}

    /// <summary>
    /// Call Set before TargetCollected; it also re-enables the row and clears a checkmark left from
    /// an earlier goal.
    /// </summary>
    public void Set(Target _type, string sprite, int total)
    {
        icon.sprite = atlas.GetSprite(sprite);
        totalTarget = total;
        currentValue = 0;
        type = _type;

        gameObject.SetActive(true);
        checkmark.enabled = false;
        progress.enabled = true;

        Completed = false;

        RefreshProgress();
    }

    public void TargetCollected(Target _type)
    {
        if(_type == type)
        {
            currentValue++;
            RefreshProgress();
        }
    }

    private void RefreshProgress()
    {
        progress.text = string.Format("{0}/{1}",currentValue, totalTarget);

        // A total of 0 completes at once; once complete, the text stays hidden even if more are
        // collected.
        if(currentValue >= totalTarget)
        {
            checkmark.enabled = true;
            progress.enabled = false;
            Completed = true;   
        }
    }
}
