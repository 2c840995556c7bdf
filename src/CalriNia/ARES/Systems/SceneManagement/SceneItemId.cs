/*
 * Scene item ids: a name, an int version number and a saved time.
 */
namespace CalriNia.ARES.Systems.SceneManagement
{
    //Definitions: ---------------------------------

    public enum SceneItemId
    {
        Name, //string
        VersionNumber, //int
        SavedTime //SerializableDateTime
    }
}
