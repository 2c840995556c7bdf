/*
 * QR code reference points with explicit values 0 to 2.
 */
namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    public enum QRCorner
    {
        Center = 0,
        TopLeft = 1,
        TopRight = 2
    }
}
