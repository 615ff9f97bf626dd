/// <summary>
/// Identifies the five panel kinds, from Main through Lose.
/// </summary>
public enum PanelType
{
    Main,
    Game,
    Pause,
    End,
    Lose
}
