namespace CalriNia.ARES.Systems.SceneManagement
{
    //Definitions: ---------------------------------

    public enum MeasurementItemId
    {
        Id, //string
        /// <summary>
        /// Mode is the only key with no value type noted.
        /// </summary>
        Mode,
        Name, //string
        Length, //float
        StartPoint, //Vector3ScriptableObject
        EndPoint, //Vector3ScriptableObject
        MiddlePoint, //Vector3ScriptableObject
        Length2 //float
    }
}
