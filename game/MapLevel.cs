using UnityEngine;

/// <summary>
/// One level on the map: a lock while locked, else its stars (JuicyManager.normalStars by count,
/// perfectStars from index 0 for a count above 3). LevelsMap numbers the levels.
/// </summary>
public class MapLevel : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer stars;
    [SerializeField]
    private GameObject lockIcon;

    public int Number { get; set; }

    public bool IsLocked { get; private set; }

    public int StarsCount { get; private set; }

    public void UpdateState(int starsCount, bool isLocked = false)
    {
        StarsCount = starsCount;
        IsLocked = isLocked;

        lockIcon.SetActive(isLocked);
        stars.gameObject.SetActive(!isLocked);

        if (starsCount > 3)
        {
            stars.sprite = Singleton<JuicyManager>.Instance.perfectStars[starsCount - 4];
        }
        else
        {
            stars.sprite = Singleton<JuicyManager>.Instance.normalStars[starsCount];
        }
    }

    /// <summary>
    /// A tap on the level. Locked levels ignore it.
    /// </summary>
    public void OnClick()
    {
        if (!IsLocked)
        {
            Singleton<JuicyManager>.Instance.TryStartLevel(Number);
        }
    }
}
