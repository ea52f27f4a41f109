/// <summary>
/// Game difficulty; saves keep the index into DifficultySettings.difficultyMappings, and 1 (Normal)
/// is the default.
/// </summary>
public enum GameDifficulty
{
    Easy,
    Normal,
    Hard
}
