/// <summary>
/// Story campaign level, used as int for the story video index and the best-time key.
/// </summary>
public enum LevelIndex
{
    level_0,
    level_1,
    level_2,
    level_3,
    level_4,
    level_5,
    level_6,
    level_7,
    level_8,
    level_9,
    level_10,
    level_11
}
