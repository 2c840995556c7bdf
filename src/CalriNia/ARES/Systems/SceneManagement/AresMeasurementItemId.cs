namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// Item ids of a saved measurement as the reader names them, with the ids the writer's MeasurementItemId gives them.
    /// </summary>
    public enum AresMeasurementItemId
    {
        Id = (int)MeasurementItemId.Id,
        Mode = (int)MeasurementItemId.Mode,
        Name = (int)MeasurementItemId.Name,
        Length = (int)MeasurementItemId.Length,
        StartPoint = (int)MeasurementItemId.StartPoint,
        EndPoint = (int)MeasurementItemId.EndPoint,
        MiddlePoint = (int)MeasurementItemId.MiddlePoint,
        Length2 = (int)MeasurementItemId.Length2
    }
}
