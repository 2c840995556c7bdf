/*
 * Declares a ButtonUIBuilder asset type with no added behaviour, available from the
 * UIBuilder/SaveAndLoad menu.
 */
using _Absorber.AppUI.Controllers.Topbar;
using _Absorber.AppUI.UIBuilder._Common;
using UnityEngine;

namespace _Absorber.AppUI.UIBuilder.MainView
{
    [CreateAssetMenu(fileName = "newSaveAndLoad", menuName = "UIBuilder/SaveAndLoad")]
    public class SaveAndLoadUIBuilder : ButtonUIBuilder
    {
    }
}
