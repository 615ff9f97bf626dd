/// <summary>
/// Four player sound-effect identifiers, numbered from zero in declaration order.
/// </summary>
public enum PlayerSFXType
{
    Breath,
    Fear,
    Fear2,
    LittleBreath
}
