namespace CalriNia.ARES.Systems.HandToolVisualizer
{
    /// <summary>
    /// How hand and mesh collisions are shown. Standard shows none. The toggle panel maps Outline,
    /// OutlinePlus and Intersection to toggle index value - 1, and the value travels as an int
    /// between users, so the order is fixed.
    /// </summary>
    public enum CollisionVisualType
    {
        Standard,
        Outline,
        OutlinePlus,
        Intersection,
        HandRejection_LeftHand,
        HandRejection_RightHand
    }
}
