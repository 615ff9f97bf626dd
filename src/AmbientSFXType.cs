/// <summary>
/// Thirteen ambient sound-effect identifiers, numbered from zero in declaration order.
/// </summary>
public enum AmbientSFXType
{
    Piano,
    Anvil,
    Dark,
    Drama,
    Metal,
    Stress,
    Suspens,
    Noise,
    Whispers,
    Bell,
    Play,
    DiceHit,
    DiceStop
}
