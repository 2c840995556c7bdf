using CalriNia.ARES.Systems.SceneManagement;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// Deleting an imported model from the space (the model's delete button): the request asks for confirmation; confirmed,
    /// the model leaves the registry and the space.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class ModelDeletionTests
    {
        private readonly AresAppFixture _app;
        public ModelDeletionTests(AresAppFixture app) => _app = app;

        [Fact]
        public void ConfirmedDeletion_RemovesTheImportedModel()
        {
            Assert.True(_app.AllServicesInitialized);
            var model = ImportedModel.Import(_app, "valve");
            var root = model.LocalModelData.Roots[0];
            var registry = _app.Session.SceneComponent<SceneManagementMediator>().SceneObjectRegistry;
            var sceneView = _app.Session.SceneComponent<SceneViewManager>() ?? Object.FindObjectOfType<SceneViewManager>();
            _app.Session.InFrame(() => sceneView.Gui_DeleteModel(model));
            // The confirmation's answer, as its notification's confirm button gives it.
            var confirmation = (CalriNia.ARES.Systems.Notifications.ARESConfirmationNotificationContainer)typeof(SceneViewManager)
                .GetField("DeleteObjectConfirmationContainer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(sceneView);
            _app.Session.InFrame(() => confirmation.ButtonContainer[0].NotificationCallbackAction());
            Assert.True(_app.Session.TickUntil(() => root == null, 10));
            Assert.False(registry.TryGetLocalModelByImportId(model.LocalModelData.ImportID, out _));
        }
    }
}
