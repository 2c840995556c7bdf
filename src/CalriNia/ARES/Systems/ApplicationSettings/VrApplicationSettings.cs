namespace CalriNia.ARES.Systems.ApplicationSettings
{
    /// <summary>
    /// Settings of the VR environment; the member names are the keys they are stored under.
    /// </summary>
    public class VrApplicationSettings
    {
        public float SkyboxGroundHeight { get; set; }
    }
}
