using System.Reflection;
using _Absorber.AppUI.Utility;
using _Absorber.Infrastructure.InputManager;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace Tests.AbsorberUI
{
    // The map view's input under the UI: 018's UIInteractionLockout locks 001's action maps while the pointer is over a control.
    [Collection(UiEngineCollection.Name)]
    public class MapViewInputTests : UiEngineTest
    {
        private static void PointerMove(VisualElement target)
        {
            using var evt = PointerMoveEvent.GetPooled();
            evt.target = target;
            target.SendEvent(evt);
        }

        [Fact]
        public void APointerOverAControlBlocksTheMapInputAndTheBareViewReleasesIt()
        {
            // The ActionMapContainer asset of Resources.
            var container = ScriptableObject.CreateInstance<ActionMapContainer>();
            Resources.Register(nameof(ActionMapContainer), container);
            var document = NewDocument();
            var lockout = document.gameObject.AddComponent<UIInteractionLockout>();
            SetField(lockout, "targetDocument", document);
            var button = new Button();
            document.rootVisualElement.Add(button);
            Frames(1);

            var input = ((InputMapping)typeof(ActionMapContainer).GetField("_controller", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(container)).asset;
            Assert.True(input.FindActionMap("Camera").enabled);
            Assert.True(input.FindActionMap("WorldMap").enabled);

            PointerMove(button);
            Assert.False(input.FindActionMap("Camera").enabled);
            Assert.False(input.FindActionMap("WorldMap").enabled);
            // While locked, a request to enable the world map is kept for later.
            container.SetWorldMapActionState(true);
            Assert.False(input.FindActionMap("WorldMap").enabled);

            var view = document.rootVisualElement;
            while (view.parent != null) view = view.parent;
            PointerMove(view);
            Assert.True(input.FindActionMap("Camera").enabled);
            Assert.True(input.FindActionMap("WorldMap").enabled);
            Assert.False(input.FindActionMap("Locatables").enabled);
        }
    }
}
