/*
 * Asset that ConfigureDifficulty matches by Difficulty and by whether the session is
 * single-player.
 */
using UnityEngine;

public class PuzzleDifficultySettings : ScriptableObject
{
    public bool isSinglePlayer;
    public DifficultyType Difficulty;
}
