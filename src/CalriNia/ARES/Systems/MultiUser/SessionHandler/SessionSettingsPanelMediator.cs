/*
 * Configures the multi-user session settings panel. Its GUI actions supply the connection-state
 * material and localization ID callbacks. Once all services report initialized, it turns avatar
 * display and avatar name display on in the multi-user service's configuration profile. Activating
 * or deactivating the panel is a no-op here, so the panel's callbacks stay live.
 */
using CalriNia.Services.MultiUser;
using CalriNia.Services.MultiUser.Profiles;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class SessionSettingsPanelMediator : BaseSessionPanelMediator<SessionSettingsPanelGUIActions, SessionSettingsPanelGUIContainer, ISessionPanelController>
    {
        protected override MultiUserMode MultiUserMode { get; }

        protected override SessionSettingsPanelGUIActions SetBaseSessionGUIActions()
        {
            return new SessionSettingsPanelGUIActions()
            {
                GetConnectionStateMaterial = Gui_GetConnectionStateMaterial,
                GetConnectionStateLocaID = Gui_GetConnectionStateLocaId
            };
        }

        protected override void OnAllServicesInitialized(VeldeLin.Core.Application.CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnAllServicesInitialized(eventArgs);
            // Runs after the base handler, so the defaults are written once service initialization
            // has been processed.
            SetAvatarStateDefaultValue();
        }

        private void SetAvatarStateDefaultValue()
        {
            // Both flags are forced to true on every initialization, whatever values the profile
            // held before.
            CalriNiaMultiUserServiceConfiguration serviceConfigurationProfile = MultiUserService.ServiceConfigurationProfile;
            serviceConfigurationProfile.ShowAvatar = true;
            serviceConfigurationProfile.ShowAvatarName = true;
        }

        protected override void SetPanelActive(bool isActive)
        {
            //ignored because setting the panel to active or deactivated in SessionSettings would result in callbacks not firing/deactivated.
        }
    }
}
