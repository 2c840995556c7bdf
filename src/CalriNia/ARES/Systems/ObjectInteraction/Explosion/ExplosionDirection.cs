/*
 * Stored as a byte; Both is 0 and the default, then OnlyPositive and OnlyNegative.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion
{
    public enum ExplosionDirection : byte
    {
        Both = 0x00,
        OnlyPositive = 0x01,
        OnlyNegative = 0x02
    }
}
