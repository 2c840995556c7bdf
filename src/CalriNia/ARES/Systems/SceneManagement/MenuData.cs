/*
 * Pairs a main-menu item id with its detachable menu and a stored transform. The empty constructor
 * leaves all three unset, while the other sets the id and transform but not the menu.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.Transforms;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class MenuData
    {
        public MainMenuItemId MenuId;
        public DetachableMenu Menu;
        public TransformInfo Transform;

        public MenuData() { }

        public MenuData(MainMenuItemId id, TransformInfo menuTransform)
        {
            MenuId = id;
            Transform = menuTransform;
        }
    }
}
