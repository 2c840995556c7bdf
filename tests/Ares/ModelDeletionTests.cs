/*
 * Deletes a second imported model through its loader's delete button while the pump stays loaded.
 * A handler records every notification the service raises. The test answers the confirmation by
 * invoking its first button's callback, then waits until the model's root has been destroyed and
 * is no longer in the registry.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.NotificationService;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// Deleting a second imported model from its loading cube's tool bar (the delete button beside confirm): the app asks first;
    /// confirmed, the model leaves the registry and the space.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class ModelDeletionTests
    {
        private readonly AresAppFixture _app;
        public ModelDeletionTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TheCubesDeleteButtonConfirmedRemovesTheModel()
        {
            Assert.True(_app.AllServicesInitialized);
            ImportedModel.Pump(_app);
            var registry = _app.Session.SceneComponent<SceneManagementMediator>().SceneObjectRegistry;
            var notifications = CalnoDex.GetService<ICalriNiaNotificationService>();
            var shown = new List<ICalriNiaNotificationContainer>();
            // The handler is kept in a variable so the same delegate instance can be removed in
            // finally.
            System.Action<ICalriNiaNotificationContainer> onShown = shown.Add;
            notifications.NotificationRequested += onShown;
            try
            {
                var (loader, id) = ImportedModel.Load(_app, "valve");
                Assert.True(registry.TryGetLocalModelByImportId(id, out var valve));
                // The root is kept so its destruction can be observed; once destroyed, Unity's
                // overloaded equality makes it compare equal to null.
                var root = valve.LocalModelData.Roots[0];
                _app.Session.Click(loader.gameObject.Button("_deleteObject"));
                // On failure, the message lists every notification that was shown.
                Assert.True(_app.Session.TickUntil(() => shown.OfType<ARESConfirmationNotificationContainer>().Any(), 5), string.Join(",", shown));
                var question = shown.OfType<ARESConfirmationNotificationContainer>().Single();
                // The first button's callback is invoked directly in a frame, and the deletion
                // that follows shows that it is the confirming one.
                _app.Session.InFrame(question.ButtonContainer[0].NotificationCallbackAction);
                Assert.True(_app.Session.TickUntil(() => root == null, 10));
                Assert.False(registry.TryGetLocalModelByImportId(id, out _));
                // The space's other model stays.
                Assert.NotNull(ImportedModel.Pump(_app).LocalModelData.Roots[0]);
            }
            finally
            {
                // Unsubscribing keeps later tests' notifications out of this list.
                notifications.NotificationRequested -= onShown;
            }
        }
    }
}
