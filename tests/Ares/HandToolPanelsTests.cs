using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.HandToolVisualizer;
using CalriNia.ARES.Systems.Tools.HandCapture;
using CalriNia.VeldeLin.Utilities.Enums;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// The tools window's hand tools, each opened from its tab: the hand capture panel takes the hand chosen in its drop-down,
    /// the collision panel's outline toggle switches the hands' collision visual on and off, and the object animation panel,
    /// with no animated object in the space, shows its empty state.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class HandToolPanelsTests
    {
        private readonly AresAppFixture _app;
        public HandToolPanelsTests(AresAppFixture app) => _app = app;

        [Fact]
        public void TheHandCapturePanelTakesTheChosenHand()
        {
            Assert.True(_app.AllServicesInitialized);
            try
            {
                HandMenuBar.OpenTool(_app, ContentCreationMode.HandCapture);
                var panel = Object.FindObjectOfType<HandCapturePanelGUIElement>();
                HandMenuBar.Choose(_app, (CanvasRegularDropDown)typeof(HandCapturePanelGUIElement).GetField("_selectHandDropDown",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel), "Left hand");
                Assert.Equal(Handedness.Left, typeof(HandCapturePanelGUIMediator).GetField("_selectedHandedness",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_app.Session.SceneComponent<HandCapturePanelGUIMediator>()));
            }
            finally
            {
                HandMenuBar.CloseTools(_app);
            }
        }

        [Fact]
        public void TheCollisionPanelsOutlineToggleSwitchesTheHandsOutline()
        {
            Assert.True(_app.AllServicesInitialized);
            var collision = _app.Session.Container.Resolve<MeshCollisionVisualMediator>();
            try
            {
                HandMenuBar.OpenTool(_app, ContentCreationMode.Collision);
                var toggle = Object.FindObjectOfType<HandCollisionPanelGUIElement>().transform.Find("_handOutlineToggle").GetComponent<Interactable>();
                _app.Session.Click(toggle);
                Assert.Equal(CollisionVisualType.Outline, collision.CurrentHandCollisionVisualType);
                _app.Session.Click(toggle);
                Assert.Equal(CollisionVisualType.Standard, collision.CurrentHandCollisionVisualType);
            }
            finally
            {
                HandMenuBar.CloseTools(_app);
            }
        }

        [Fact]
        public void TheObjectAnimationPanelShowsThatNoObjectIsAnimated()
        {
            Assert.True(_app.AllServicesInitialized);
            ImportedModel.Pump(_app);
            try
            {
                HandMenuBar.OpenTool(_app, ContentCreationMode.ObjectAnimation);
                var panel = Object.FindObjectOfType<ObjectAnimationPanel>();
                Assert.True(panel.transform.Find("NoAnimationsOverlay").gameObject.activeSelf);
                var objects = panel.GetComponentInChildren<CanvasRegularDropDown>(true);
                Assert.Equal("---", Assert.Single(objects.RegularDropDownContainer.DropDownItems).Text);
            }
            finally
            {
                HandMenuBar.CloseTools(_app);
            }
        }
    }
}
