namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    /// <summary>
    /// The callbacks the model tracking window offers to its GUI.
    /// </summary>
    public interface IModelTrackingGui
    {
    }
}
