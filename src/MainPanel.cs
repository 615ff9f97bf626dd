/// <summary>
/// Adds nothing to Panel; its opening and closing come from the base.
/// </summary>
public class MainPanel : Panel
{
}
