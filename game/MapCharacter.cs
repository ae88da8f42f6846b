using System.Linq;
using UnityEngine;

/// <summary>
/// The player's character on the map, standing at the furthest unlocked level.
/// </summary>
public class MapCharacter : Singleton<MapCharacter>
{
    [SerializeField]
    private SpriteRenderer sprite;
    [SerializeField]
    private Sprite[] characters;

    /// <summary>
    /// The index is the CHARACTER value.
    /// </summary>
    public void SetCharacter(int character)
    {
        sprite.sprite = characters[character];
    }

    public void MoveToLevel()
    {
        MapLevel furthest = Singleton<LevelsMap>.Instance.MapLevels.Last(l => !l.IsLocked);
        transform.position = furthest.transform.position;
    }
}
