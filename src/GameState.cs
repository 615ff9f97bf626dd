/// <summary>
/// Game states, with None as the zero default value.
/// </summary>
public enum GameState
{
    None,
    MainScreen,
    InGame,
    EndScreen,
    LoseScreen
}
