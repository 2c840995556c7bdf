/*
 * Menu item ids; the comments give the stored types, a string and a TransformInfo.
 */
namespace CalriNia.ARES.Systems.SceneManagement
{
    //Definitions: ---------------------------------

    public enum MenuItemIds
    {
        MainMenuName, //string
        TransformInfo //TransformInfo
    }
}
