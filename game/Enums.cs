/// <summary>
/// Waiting: no level is being played yet, e.g. while the level banner shows.
/// </summary>
public enum GameState
{
    Waiting,
    Playing,
    Win,
    Lose
}

/// <summary>
/// What a level asks for. STARS must stay first: PrePlay's targetDescriptions[0] is the star
/// format, and every other kind is described at its own index.
/// </summary>
public enum Target
{
    STARS,
    RED,
    BLUE,
    GREEN,
    YELLOW,
    PURPLE
}

public enum LIMIT
{
    MOVES,
    TIME
}

public enum SoundType
{
    SFX,
    MUSIC
}

public enum QualitySetting
{
    HIGH,
    MEDIUM,
    LOW
}
