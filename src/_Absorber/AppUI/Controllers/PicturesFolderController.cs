/*
 * On click, opens the platform's picture directory through FileHelper.ShowPath, or passes null
 * when PlatformFunctions is unset.
 */
using Crosstales.Common.Util;
using JetBrains.Annotations;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers
{
    [UsedImplicitly]
    public class PicturesFolderController : PlatformHookController
    {
        protected override void OnButtonClicked(ClickEvent evt)
        {
            FileHelper.ShowPath(PlatformFunctions?.GetPictureDirectory());
        }
    }
}
