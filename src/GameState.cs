/// <summary>
/// The game's states; ControllsAndGUI keeps the same numbers in its int gameState and in the
/// "GameState" pref.
/// </summary>
public enum GameState
{
    Starting = 0,
    Playing = 1,
    Lost = 2,
    Finished = 3,
    Paused = 4,
    TutorialPaused = 5,
    InMainMenu = 6
}
