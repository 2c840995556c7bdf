using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.ARES.Systems.ObjectInteraction.Explosion;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Utilities.Enums;
using Microsoft.MixedReality.Toolkit.UI;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The exploded view of the imported model from the tools window's explosion tab: with the model selected (the interaction
    /// window's select-all), dragging the factor slider to its end moves each part away from the model's centre to twice its
    /// distance (the first size step), and the panel's reset puts them back.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class ExplodedViewTests
    {
        private readonly AresAppFixture _app;
        public ExplodedViewTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TheFactorSliderMovesThePartsApartAndResetBringsThemBack()
        {
            Assert.True(_app.AllServicesInitialized);
            var model = ImportedModel.Pump(_app);
            var (housing, cover) = (model.Part("Housing").ModelNode, model.Part("Cover").ModelNode);
            var (housingAt, coverAt) = (housing.position, cover.position);
            var (housingLocal, coverLocal) = (housing.localPosition, cover.localPosition);
            var centre = (housingAt + coverAt) / 2;
            var hand = new RightHand(_app);
            try
            {
                HandMenuBar.Press(_app, "interactionMenuAction_RightHand");
                _app.Session.Click(Object.FindObjectOfType<ObjectInteractionPanel>().gameObject.Button("_selectAllButton"));
                HandMenuBar.OpenTool(_app, ContentCreationMode.Explosion);
                var panel = Object.FindObjectOfType<ExplosionGUIPanel>();
                var slider = panel.transform.Find("_factorSlider_attached").GetComponentInChildren<PinchSlider>();
                hand.Drag(slider.gameObject, slider.SliderTrackDirection);
                Assert.Equal(1f, slider.SliderValue);
                Assert.True(Vector3.Distance(centre + 2 * (coverAt - centre), cover.position) < 1e-4f, cover.position.ToString());
                Assert.True(Vector3.Distance(centre + 2 * (housingAt - centre), housing.position) < 1e-4f, housing.position.ToString());

                _app.Session.Click(panel.gameObject.Button("_resetButton"));
                Assert.True(Vector3.Distance(coverAt, cover.position) < 1e-4f, cover.position.ToString());
                Assert.Equal(0f, slider.SliderValue);
            }
            finally
            {
                hand.Dispose();
                HandMenuBar.CloseTools(_app);
                // The app's model is shared by its tests: the selection and the explosion steps are taken back.
                var history = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
                while (history.CanUndo) _app.Session.InFrame(history.Undo);
                // The parts stand where they were imported (the explosion's arithmetic leaves float noise).
                (housing.localPosition, cover.localPosition) = (housingLocal, coverLocal);
                _app.Session.Container.Resolve<CalriNia.ARES.Systems.SceneManagement.SceneChangedObjectManager>().Reset();
                _app.Session.Tick(2);
            }
        }

        /// <summary>Exploded towards +x only (the x drop-down's positive choice), reset, then the reset undone: each part stands where
        /// the explosion had put it.</summary>
        [Fact]
        public void UndoingTheResetOfAnExplosionTowardsPlusXPutsEachPartBackWhereItWasExploded()
        {
            Assert.True(_app.AllServicesInitialized);
            var model = ImportedModel.Pump(_app);
            var (housing, cover) = (model.Part("Housing").ModelNode, model.Part("Cover").ModelNode);
            var (housingLocal, coverLocal) = (housing.localPosition, cover.localPosition);
            var history = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
            var hand = new RightHand(_app);
            try
            {
                HandMenuBar.Press(_app, "interactionMenuAction_RightHand");
                _app.Session.Click(Object.FindObjectOfType<ObjectInteractionPanel>().gameObject.Button("_selectAllButton"));
                HandMenuBar.OpenTool(_app, ContentCreationMode.Explosion);
                var panel = Object.FindObjectOfType<ExplosionGUIPanel>();
                HandMenuBar.Choose(_app, panel.transform.Find("_xDirectionDropdown").GetComponent<CalriNia.ARES.GlobalGUI.DropDowns.CanvasRegularDropDown>(), "OnlyPositive");
                var slider = panel.transform.Find("_factorSlider_attached").GetComponentInChildren<PinchSlider>();
                hand.Drag(slider.gameObject, slider.SliderTrackDirection);
                var (housingExploded, coverExploded) = (housing.position, cover.position);
                // Towards +x only: the housing, left of the centre, moves right too.
                Assert.True(housing.localPosition.x > housingLocal.x, housing.localPosition.ToString());

                _app.Session.Click(panel.gameObject.Button("_resetButton"));
                _app.Session.InFrame(history.Undo);
                Assert.True(Vector3.Distance(housingExploded, housing.position) < 1e-4f, housing.position.ToString());
                Assert.True(Vector3.Distance(coverExploded, cover.position) < 1e-4f, cover.position.ToString());
            }
            finally
            {
                hand.Dispose();
                HandMenuBar.CloseTools(_app);
                while (history.CanUndo) _app.Session.InFrame(history.Undo);
                (housing.localPosition, cover.localPosition) = (housingLocal, coverLocal);
                _app.Session.Container.Resolve<CalriNia.ARES.Systems.SceneManagement.SceneChangedObjectManager>().Reset();
                _app.Session.Tick(2);
            }
        }
    }
}
