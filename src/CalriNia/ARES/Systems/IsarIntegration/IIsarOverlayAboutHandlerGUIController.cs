using System.Collections.ObjectModel;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// GUI controller of the about tab: company, app, version, licences and link buttons.
    /// </summary>
    public interface IIsarOverlayAboutHandlerGUIController : IIsarOverlayPanelHandlerGUIController
    {
        void PrepareAboutPanel(string company, string copyrightTime, string appname, string appversion, string[] licenses);
        void SetURLButtonContainers(ReadOnlyCollection<IsarOverlayURLButtonContainer> containers);
    }
}
