/// <summary>
/// Nine clown sound-effect identifiers, numbered from zero in declaration order.
/// </summary>
public enum ClownSFXType
{
    Huhuhuhu,
    Hehehehe,
    Hmhmhmhm,
    Hahahaha,
    Fart,
    Shotgun,
    Clap,
    Think,
    Angry
}
