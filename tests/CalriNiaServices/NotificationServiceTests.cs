/*
 * Checks that the notification service does not deliver requests at once: containers reach
 * NotificationRequested subscribers only while the session ticks, in the order they were
 * requested, and a null request is dropped. The test subscribes a local handler and requests two
 * containers with a null between them. It then drives frames through the shared fixture until two
 * containers have arrived.
 */
using System.Collections.Generic;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.NotificationService;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaServices
{
    [Collection(AresAppCollection.Name)]
    public class NotificationServiceTests
    {
        private readonly AresAppFixture _app;
        public NotificationServiceTests(AresAppFixture app) => _app = app;

        [Fact]
        public void NotificationsAreHandedToListenersOnALaterFrameInRequestOrderAndNullIsRefused()
        {
            Assert.True(_app.AllServicesInitialized);
            var service = CalnoDex.NotificationService;
            var received = new List<ICalriNiaNotificationContainer>();
            void OnRequested(ICalriNiaNotificationContainer container) => received.Add(container);
            service.NotificationRequested += OnRequested;
            try
            {
                var first = ScriptableObject.CreateInstance<ARESAcknowledgementNotificationContainer>();
                var second = ScriptableObject.CreateInstance<ARESConfirmationNotificationContainer>();
                service.CreateNotification(first);
                service.CreateNotification(null);
                service.CreateNotification(second);
                // Delivery happens on a later tick, so the list must still be empty right after
                // the three calls.
                Assert.Empty(received);

                // Ticking stops once two containers have arrived. The next two checks prove that
                // the null request never reached listeners, because a delivered null would have
                // taken the second slot.
                Assert.True(_app.Session.TickUntil(() => received.Count == 2, 5));
                Assert.Same(first, received[0]);
                Assert.Same(second, received[1]);
                Assert.Equal(NotificationType.Acknowledgement, ((ARESAcknowledgementNotificationContainer)received[0]).InitialType);
            }
            finally
            {
                // The service is reached through CalnoDex and shared by the whole fixture
                // collection. Unsubscribing here keeps this handler from outliving the test.
                service.NotificationRequested -= OnRequested;
            }
        }
    }
}
