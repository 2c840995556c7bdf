using System;
using System.Diagnostics;
using System.Threading;
using _Absorber.AppUI.Components.Popup.Notification;
using _Absorber.AppUI.Components.Popup.NotificationContainer;
using _Absorber.AppUI.UIBuilder.Popup;
using _Absorber.Core.Popup;
using _Absorber.Infrastructure.Popup;
using _Absorber.AppUI.Components.Popup.VisualHandle;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace Tests.AbsorberUI
{
    [Collection(UiEngineCollection.Name)]
    public class NotificationTests : UiEngineTest
    {
        [Fact]
        public void ANotificationShowsInItsContainerAndClosesWhenItsTimeIsUp()
        {
            // The container controller joins its element the way every Ulink controller does.
            var host = new VisualElement();
            var container = new NotificationContainer();
            container.Initialize(host);
            NewDocument().rootVisualElement.Add(host);

            var content = new VisualElement();
            host.Add(content);
            Assert.Same(container, NotificationContainer.GetParentNotificationContainer(content));

            var message = new Label("saved");
            var handle = container.CreateHandle(message);
            Assert.True(handle.ShowNotification(TimeSpan.FromMilliseconds(200)));
            Assert.Equal(HandleState.Opened, handle.State);
            Assert.NotNull(message.parent);
            Assert.True(message.ClassListContains(Style_NotificationHandle.NotificationHandleRoot.Class));

            var clock = Stopwatch.StartNew();
            while (message.parent != null && clock.ElapsedMilliseconds < 3000)
            {
                Engine.Tick(0.02f);
                Thread.Sleep(10);
            }

            Assert.Null(message.parent);
            Assert.InRange(clock.ElapsedMilliseconds, 150, 3000);
            Assert.Equal(HandleState.Closed, handle.State);
        }

        [Fact]
        public void AnAppNotificationOpensInTheNotificationContainerAndClosesAfterItsShortTimeOut()
        {
            // The popup view sits in the notification container and hands notifications over to it.
            var host = new VisualElement();
            new NotificationContainer().Initialize(host);
            host.Add(ScriptableObject.CreateInstance<PopupViewBuilder>().Build());
            NewDocument().rootVisualElement.Add(host);

            new NotificationPopup()
                .SetContent(Locale_Notifications.StartRecording)
                .SetDetailedData(new DetailedNotificationPopupData { Timeout = NotificationHandleTimeout.Short })
                .Show();
            Frames();
            var shown = host.Q<SimpleNotification>();
            Assert.NotNull(shown);

            // Short is five seconds.
            var clock = Stopwatch.StartNew();
            Assert.True(RunUntil(() => shown.panel == null, 8000));
            Assert.InRange(clock.ElapsedMilliseconds, 4500, 8000);
        }
    }
}
