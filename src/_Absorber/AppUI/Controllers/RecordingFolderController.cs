/*
 * On click, opens the platform's recording directory through FileHelper.ShowPath, passing null if
 * neither Bind nor SetPlatformFunctions supplied PlatformFunctions.
 */
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Crosstales.Common.Util;
using JetBrains.Annotations;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers
{
    [UsedImplicitly]
    public class RecordingFolderController : PlatformHookController
    {
        protected override void OnButtonClicked(ClickEvent evt)
        {
            FileHelper.ShowPath(PlatformFunctions?.GetRecordingDirectory());
        }
    }
}
