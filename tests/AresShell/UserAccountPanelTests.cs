/*
 * Drives the user account panel through its mediator and checks it against the current user of the
 * user management service. DisplayName reads the stored display name before the panel opens. That
 * lets the test check at the end that editing and resetting the field never wrote to the service.
 * The panel's children are found by their object names, and the GUI is closed in finally. Only a
 * passing body goes on to check that the panel object is gone.
 */
using CalriNia.ARES.Systems.UserManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.UserManagementService;
using Microsoft.MixedReality.Toolkit.UI;
using Tests.CalriNiaServices;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.AresShell
{
    /// <summary>
    /// The user account panel shows the current user and their display name; its confirm and reset buttons are enabled only
    /// while the field differs from the display name, and reset restores the field.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class UserAccountPanelTests
    {
        private readonly AresAppFixture _app;
        public UserAccountPanelTests(AresAppFixture app) => _app = app;

        private static string DisplayName()
        {
            var users = CalnoDex.UserManagementService;
            // The test treats a null result as an empty field, which is why the field is compared
            // with previous ?? "".
            return users.GetUserAccountProperty<IDisplayNameUserAccountProperty>(users.GetCurrentUser()).Property;
        }

        [Fact]
        public void PanelShowsTheUserAndResetRestoresAnEditedDisplayName()
        {
            Assert.True(_app.AllServicesInitialized);
            var mediator = Object.FindObjectOfType<UserManagementGUIMediator>();
            Assert.True(_app.Session.WaitUntilInitialized(mediator));
            string previous = DisplayName();
            mediator.OpenGUI();
            var panel = Object.FindObjectOfType<UserAccountPanel>();
            var field = panel.transform.Find("DisplayName").GetComponent<TMP_InputField>();
            var confirm = panel.transform.Find("Confirm").GetComponent<Interactable>();
            var reset = panel.transform.Find("Reset").GetComponent<Interactable>();
            try
            {
                Assert.Same(CalnoDex.AppWorldService.AppUi, panel.transform.parent);
                Assert.Equal(CalnoDex.UserManagementService.GetCurrentUser().Credentials.UserName,
                    panel.transform.Find("UserName").GetComponent<TextMeshProUGUI>().text);
                Assert.Equal(previous ?? "", field.text);
                Assert.False(confirm.IsEnabled);

                field.text = "Site Lead";
                // Any text that differs from the stored name enables both buttons.
                Assert.True(confirm.IsEnabled && reset.IsEnabled);
                reset.TriggerOnClick();
                Assert.Equal(previous ?? "", field.text);
                Assert.False(confirm.IsEnabled);

                // Confirm was never clicked, so the service still holds the earlier name.
                Assert.Equal(previous, DisplayName());
            }
            finally
            {
                _app.Session.InFrame(mediator.CloseGUI);
            }
            Assert.Null(Object.FindObjectOfType<UserAccountPanel>());
        }
    }
}
