namespace _Absorber.Core.Utility.Enum.Location
{
    /// <summary>
    /// Who decides where a map locatable is: the position service reads the location from the
    /// authority each frame (Target: the locatable follows another transform; Self: its own
    /// strategy; Rigidbody: physics; CoordinateField: its geographic coordinate). The network
    /// members say which peer writes the synced location; Local is a client's own copy, which
    /// remote peers treat as Unreliable. Byte-sized, since it is synced.
    /// </summary>
    public enum LocationAuthority : byte
    {
        None,
        Server,
        Local,
        Unreliable,
        AuthorityServer,
        AuthorityClient,
        Target,
        Self,
        Rigidbody,
        Physics,
        CoordinateField,
        Location,
        Transform,
        Manipulator,
        ForceFollow,
        Surface,
        PlayerSurface,
        Ground,
        GroundTerrain,
        SERVER_AND_CLIENT_ONLY,
        CLIENT_ONLY,
        AUTHORITY_CAN_WRITE,
        // A grab's hand as the target: the locatable follows it (GrabToMoveComponent).
        UserDefined = Target
    }
}
