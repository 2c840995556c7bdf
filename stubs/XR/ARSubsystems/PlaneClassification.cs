// Stand-in for Unity's UnityEngine.XR.ARSubsystems.PlaneClassification: what a detected plane is.
namespace UnityEngine.XR.ARSubsystems
{
    public enum PlaneClassification
    {
        None = 0,
        Wall,
        Floor,
        Ceiling,
        Table,
        Seat,
        Door,
        Window,
    }
}
