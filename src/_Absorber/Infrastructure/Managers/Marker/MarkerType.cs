namespace _Absorber.Infrastructure.Managers.Marker
{
    /// <summary>
    /// What a marker stands for. MarkerManager keeps Home markers apart from the others.
    /// </summary>
    public enum MarkerType
    {
        Home,
        Roi,
        NARRATIVE
    }
}
