/*
 * Declares settable GUI configuration: the platform parameters, a controller type held as a
 * SystemType, and a GUI profile.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Utilities.PlatformUtils;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.VeldeLin.Core.GUI
{
    public interface ICalnoDexGUIContainer
    {
        public GUIPlatformParameters GUIDeviceParameters { get; set; }
        /// <summary>
        /// SystemType wraps a System.Type, so this names the controller class rather than holding
        /// an instance of it.
        /// </summary>
        public SystemType GUIController { get; set; }
        public BaseCalnoDexGUIProfile GUIProfile { get; set; }
    }
}
