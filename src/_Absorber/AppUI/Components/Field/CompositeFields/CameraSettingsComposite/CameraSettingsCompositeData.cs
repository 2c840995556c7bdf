/*
 * Holds the values a camera settings composite field edits, and converts them implicitly to and
 * from CameraFrustumSettings. Heading, tilt and the on flag are copied straight across, and
 * HorizontalFov maps to FieldOfView. The AspectRatio enum becomes a ratio through ToRatio on the
 * way out and is rebuilt with Parse on the way in.
 */
using _Absorber.AppUI.Components.Field.Control;
using _Absorber.AppUI.Components.Field.Control.Text.DropdownInput;
using _Absorber.AppUI.Components.Field.PresetFields;
using _Absorber.AppUI.Components.Field.Utils;
using _Absorber.AppUI.Components.Field.Utils.Enums;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Network.Primatives;
using UnityEngine;
using UnityEngine.UIElements;
using static Style_CameraSettingsComposite;
namespace _Absorber.AppUI.Components.Field.CompositeFields.CameraSettingsComposite
{
    public record struct CameraSettingsCompositeData
    {
        public float Heading;
        public float Tilt;
        public float HorizontalFov;
        /// <summary>
        /// Kept as the enum so a dropdown can select it, and turned into a ratio only when
        /// converting to CameraFrustumSettings.
        /// </summary>
        public AspectRatio AspectRatio;
        public bool IsOn;


        // Implicit conversion to CameraFrustumSettings
        public static implicit operator CameraFrustumSettings(CameraSettingsCompositeData data)
        {
            return new CameraFrustumSettings
            {
                FieldOfView = data.HorizontalFov,
                Heading = data.Heading,
                Tilt = data.Tilt,
                AspectRatio = data.AspectRatio.ToRatio(),
                isOn = data.IsOn,
            };
        }

        // Implicit conversion from CameraFrustumSettings
        public static implicit operator CameraSettingsCompositeData(CameraFrustumSettings data)
        {
            // AspectRatio comes back from Parse on the stored ratio, so a round trip keeps the
            // enum only as far as ToRatio and Parse agree.
            return new CameraSettingsCompositeData
            {
                AspectRatio = data.AspectRatio.Parse(),
                Heading = data.Heading,
                Tilt = data.Tilt,
                HorizontalFov = data.FieldOfView,
                IsOn = data.isOn,
            };
        }
    }
}
