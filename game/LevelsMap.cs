using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The map's JuicyManager.MAX_LEVELS levels, numbered from 1 in their order under the map.
/// </summary>
public class LevelsMap : Singleton<LevelsMap>
{
    private const float LEVEL_SPACING = 2f;

    /// <summary>
    /// Copied for each level when the scene holds no MapLevel under the map.
    /// </summary>
    [SerializeField]
    private MapLevel levelTemplate;

    private List<MapLevel> mapLevels;

    public IEnumerable<MapLevel> MapLevels
    {
        get
        {
            return mapLevels;
        }
    }

    /// <summary>
    /// A scene would hold the level objects; when it holds none, they are made here from the
    /// template, one above the other.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        mapLevels = new List<MapLevel>(GetComponentsInChildren<MapLevel>(true));
        if (mapLevels.Count == 0)
        {
            for (int i = 0; i < JuicyManager.MAX_LEVELS; i++)
            {
                MapLevel level = Instantiate(levelTemplate);
                level.name = "Level" + (i + 1);
                level.transform.SetParent(transform);
                level.transform.localPosition = new Vector3(0f, i * LEVEL_SPACING, 0f);
                mapLevels.Add(level);
            }
        }

        for (int i = 0; i < mapLevels.Count; i++)
        {
            mapLevels[i].Number = i + 1;
        }
    }

    /// <summary>
    /// A first run has no saved progress, so level 1 starts open and the rest locked. This waits
    /// for Start so JuicyManager's star sprites are in place.
    /// </summary>
    private void Start()
    {
        foreach (MapLevel level in mapLevels)
        {
            level.UpdateState(0, level.Number > 1);
        }
    }

    /// <summary>
    /// Null outside 1..MAX_LEVELS.
    /// </summary>
    public MapLevel GetLevel(int number)
    {
        if (number < 1 || number > mapLevels.Count)
        {
            return null;
        }

        return mapLevels[number - 1];
    }

    /// <summary>
    /// Scrolls the map back so the furthest unlocked level, where the character stands, is at the
    /// middle of the view (world y 0).
    /// </summary>
    public void Reset()
    {
        MapLevel furthest = mapLevels.Last(l => !l.IsLocked);
        Vector3 position = transform.position;
        transform.position = new Vector3(position.x, position.y - furthest.transform.position.y, position.z);
    }
}
