using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using _Absorber.AppUI.Builder.Elements.Fields;
using _Absorber.AppUI.Components.Field.CompositeFields.CameraSettingsComposite;
using _Absorber.AppUI.Components.Field.Utils;
using _Absorber.AppUI.Components.Field.Utils.Enums;
using _Absorber.Core.Network.Primatives;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace Tests.AbsorberUI
{
    // 018's reusable controls: the camera settings composite and its accelerating arrow fields.
    [Collection(UiEngineCollection.Name)]
    public class ControlTests : UiEngineTest
    {
        private static void Hold(int milliseconds)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < milliseconds)
            {
                Engine.Tick(0.02f);
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void CameraSettingsTakeTheNetworkFrustumAndAHeldArrowStepsOnceThenAccelerates()
        {
            var composite = new CameraSettingsComposite();
            NewDocument().rootVisualElement.Add(composite);

            composite.SetValueWithoutNotify(new CameraFrustumSettings(90f, 10f, 60f, 4f / 3f, true));
            Assert.Equal(AspectRatio.W4H3, composite.value.AspectRatio);
            Assert.Equal(90f, composite.value.Heading);
            Assert.True(composite.value.IsOn);

            var changes = new List<AbsValueFieldChange<CameraSettingsCompositeData>>();
            composite.OnValueChanged += changes.Add;
            var heading = composite.Q<AdjustmentFieldElement>();
            var right = heading.Q("RightButton");

            // A press steps once at once; held past the 400 ms debounce it keeps speeding up.
            Pointer<PointerDownEvent>(right);
            Assert.Equal(91f, composite.value.Heading);
            Hold(250);
            Assert.Equal(91f, composite.value.Heading);
            Hold(1200);
            Pointer<PointerUpEvent>(right);
            var released = composite.value.Heading;
            Assert.True(released > 91f, $"heading {released}");
            Hold(200);
            Assert.Equal(released, composite.value.Heading);

            // Every step is one change of the whole composite, the previous heading kept as the old value.
            Assert.Equal(90f, changes[0].OldValue.Heading);
            Assert.Equal(released, changes[^1].NewValue.Heading);

            // Back to the network form: the enum ratio becomes the number again.
            CameraFrustumSettings frustum = composite.value;
            Assert.Equal(4f / 3f, frustum.AspectRatio);
            Assert.Equal(released, frustum.Heading);
            Assert.Equal(60f, frustum.FieldOfView);
        }
    }
}
