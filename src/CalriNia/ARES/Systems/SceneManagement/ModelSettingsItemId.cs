/*
 * Ids for model settings; the comments name each value's type: orientation, float scale, bool and
 * a vector.
 */
namespace CalriNia.ARES.Systems.SceneManagement
{
    //Definitions: ---------------------------------

    public enum ModelSettingsItemId
    {
        Orientation, //UnityOrientation
        Scale, //float
        LeftHanded, //bool
        MirrorAxis //Vector3ScriptableObject
    }
}
