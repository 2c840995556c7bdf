/*
 * Builds, from code-made prefabs, the notification GUI that the ARES profile would supply. It
 * wires a notification mediator the way Zenject creates scene objects, then feeds two
 * notifications through the notification service. Profile assembles a notification prefab with one
 * layout per type, plus a button prefab; Notification makes a container whose single button runs a
 * callback. The test checks that the newest notification is shown while the earlier one waits,
 * that answering one brings the other back, and that the answers run in order and the answered GUI
 * is destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.Player.Ares;
using CalriNia.Services.NotificationService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.VeldeLin.Utilities.PlatformUtils;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using UnityEngine.Localization.Components;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class NotificationGuiTests
    {
        private readonly AresAppFixture _app;
        public NotificationGuiTests(AresAppFixture app) => _app = app;

        /// <summary>
        /// worldPositionStays is false, so the child keeps its default local position, rotation and
        /// scale under the parent.
        /// </summary>
        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>The ARES notification GUI profile with its prefabs: a notification with one layout per type, and a button.</summary>
        private static CalriNiaNotificationGUIProfile Profile()
        {
            var button = Engine.CreatePrefab("Notification Button");
            button.AddComponent<Interactable>();
            button.AddComponent<CalriNiaAction>();
            // The label child carries both a TextMeshPro text and a localize-string component.
            Child(button, "Label").AddComponent<TMPro.TextMeshPro>().gameObject.AddComponent<LocalizeStringEvent>();
            var notification = Engine.CreatePrefab("Notification");
            notification.AddComponent<SolverHandler>();
            var aresNotification = notification.AddComponent<ARESNotification>();
            aresNotification.Button = new List<GameObject>(); // a serialized list loads empty
            // Private serialized fields are filled through SerializedData by field name, so these
            // strings must match the component's field names.
            SerializedData.Set(aresNotification, "backgroundPanelSingleLineButton", Child(notification, "Single Line Buttons"));
            SerializedData.Set(aresNotification, "backgroundPanelMultiLinesButton", Child(notification, "Multi Line Buttons"));
            foreach (var type in new[] { NotificationType.Acknowledgement, NotificationType.Confirmation })
            {
                // Each layout is named after its type, for example "Acknowledgement Layout", which
                // the test later uses to see which layout is active.
                var layout = Child(notification, type + " Layout").AddComponent<ARESNotificationLayout>();
                layout.NotificationType = type;
                layout.Title = Child(layout.gameObject, "Title");
                layout.Title.AddComponent<LocalizeStringEvent>();
                layout.BodyMessage = Child(layout.gameObject, "Body");
                layout.ButtonArea = Child(layout.gameObject, "Buttons");
            }
            var profile = ScriptableObject.CreateInstance<CalriNiaNotificationGUIProfile>();
            profile.NotificationPrefab = notification;
            profile.NotificationButtonPrefab = button;
            return profile;
        }

        private static T Notification<T>(NotificationType type, System.Action answer) where T : BaseARESNotificationContainer
        {
            var container = ScriptableObject.CreateInstance<T>();
            container.NotificationType = type;
            // The header is localized from the "Notifications" table under "<type> Title", for
            // example "Confirmation Title"; the test later compares this same instance by
            // reference.
            container.HeaderLocaID = new UnityEngine.Localization.LocalizedString("Notifications", type + " Title");
            container.DynamicHeaderParameters = container.DynamicBodyParameters = new string[0]; // serialized arrays load empty
            // A single button whose callback records the answer.
            container.ButtonContainer = new[] { new ARESNotificationButtonContainer { NotificationCallbackAction = answer } };
            return container;
        }

        [Fact]
        public void MediatorBuildsTheGuiControllerOfItsContainerWhichShowsStackedNotificationsUntilTheyAreAnswered()
        {
            Assert.True(_app.AllServicesInitialized);
            // The GUI controller is named by type, as ARESNotificationGUIController, for the
            // mediator to build for this container.
            var guiContainer = new CalriNiaNotificationGUIContainer { _GUIController = new SystemType(typeof(ARESNotificationGUIController)) };
            SerializedData.Set(guiContainer, "_GUIProfile", Profile());
            guiContainer.GUIDeviceParameters = new GUIPlatformParameters();

            // A scene object as Zenject instantiates it: injected while inactive, then woken.
            var host = new GameObject("Notification Mediator");
            // Deactivated first so the mediator's Awake does not run before its containers are set
            // and injection has happened.
            host.SetActive(false);
            var mediator = host.AddComponent<CalriNiaNotificationMediator>();
            SerializedData.Set(mediator, "_GUIContainers", new List<CalriNiaNotificationGUIContainer> { guiContainer });
            _app.Session.Container.InjectGameObject(host);
            var opened = new List<ICalriNiaGUIElement>();
            mediator.OpenedGui += (_, e) => opened.Add(e);
            // The OpenedGui handler is attached before activation, so no opened GUI is missed.
            host.SetActive(true);
            try
            {
                // Initialization finishes over several frames, so the session is ticked until the
                // mediator reports it.
                Assert.True(_app.Session.TickUntil(() => mediator.IsInitializationFinished, 5));

                var answers = new List<string>();
                var confirmation = Notification<ARESConfirmationNotificationContainer>(NotificationType.Confirmation, () => answers.Add("confirmed"));
                CalnoDex.NotificationService.CreateNotification(confirmation);
                CalnoDex.NotificationService.CreateNotification(Notification<ARESAcknowledgementNotificationContainer>(NotificationType.Acknowledgement, () => answers.Add("acknowledged")));
                // Both notifications open a GUI; the second one comes from the acknowledgement
                // created last.
                Assert.True(_app.Session.TickUntil(() => opened.Count == 2, 5));

                // The later notification is shown in front of the camera under the app's UI root with its type's layout; the first waits.
                var shown = (ARESNotification)opened[1];
                Assert.Equal(CalnoDex.AppWorldService.AppUi, shown.transform.parent);
                Assert.Equal(new[] { "Acknowledgement Layout" }, shown.NotificationLayouts.Where(l => l.gameObject.activeSelf).Select(l => l.name));
                // A destroyed Unity object converts to false, so the confirmation's first GUI is
                // removed while it waits.
                Assert.False((bool)opened[0].GameObject);

                // Clicking the notification's Interactable, its button, runs the answer callback.
                void Answer(ARESNotification notification) => notification.GetComponentInChildren<Interactable>().TriggerOnClick();
                Answer(shown);
                Assert.True(_app.Session.TickUntil(() => opened.Count == 3, 5)); // the waiting one comes back
                var back = (ARESNotification)opened[2];
                // The same reference shows that the returning GUI is rebuilt from the confirmation
                // container, with its title bound to that container's header.
                Assert.Same(confirmation.HeaderLocaID, back.NotificationLayouts.Single(l => l.gameObject.activeSelf).Title.GetComponent<LocalizeStringEvent>().StringReference);
                Answer(back);
                // The answers arrive in click order: the acknowledgement first, then the
                // confirmation.
                Assert.Equal(new[] { "acknowledged", "confirmed" }, answers);
                _app.Session.Tick(2);
                // After two more ticks, the answered GUI is destroyed as well.
                Assert.False((bool)back);
            }
            finally
            {
                // Destroying the host removes the mediator along with it.
                Object.Destroy(host);
            }
        }
    }
}
