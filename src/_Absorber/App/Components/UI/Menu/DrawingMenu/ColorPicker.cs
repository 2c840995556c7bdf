/*
 * Lets the user pick a drawing color in HSV. A hue slider sets the hue and tints the gradient
 * panel, while a draggable handle over that panel sets saturation on its horizontal axis and
 * brightness on its vertical one. Drags, pointer clicks on the panel and hand-touch updates all
 * move the handle and then run the same clamping step. That step keeps the handle inside a square
 * around its starting position, recomputes saturation and brightness, and publishes the resulting
 * RGB color as a ChangeDrawingColor UI event. Per-frame clamping runs only while a manipulation is
 * active, tracked by a flag set from the manipulator's start and end events.
 */
using System;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.DrawingMenu
{
    public class ColorPicker : SerializedMonoBehaviour, IMixedRealityTouchHandler
    {
        [SerializeField] private MeshRenderer gradientMesh = null!;
        [SerializeField] private ObjectManipulator gradientDragger = null!;
        [SerializeField] private PinchSlider hueSlider = null!;

        private Material gradientMeshMaterial = null!;
        
        private bool isGradientDragging = false;
        private Vector3 gradientDragStartPosition;
        private Vector3 gradientDragCurrentPosition;
        /// <summary>
        /// Half-width of the square the handle may move in, in local units. At 0.5 each axis spans
        /// one unit, matching the 0 to 1 range of saturation and brightness.
        /// </summary>
        private float gradientDragMaxDistance = 0.5f;

        /// <summary>
        /// Current HSV components, each expected in 0 to 1. They start at full hue, saturation and
        /// brightness, and Color is rebuilt from them on every read.
        /// </summary>
        private float hue = 1;
        private float saturation = 1;
        private float brightness = 1;

        public Color Color
        {
            get => Color.HSVToRGB(hue, saturation, brightness);
            set
            {
                // RGBToHSV writes straight into the fields. The reassignments below then run
                // through the setters so the hue slider is moved to match.
                Color.RGBToHSV(value, out hue, out saturation, out brightness);
                Hue = hue;
                Saturation = saturation;
                Brightness = brightness;
            }
        }

        public float Hue
        {
            get => hue;
            // The chained assignment sets the slider position and stores the same value in the
            // field.
            set => hue = hueSlider.SliderValue = value;
        }

        public float Saturation
        {
            get => saturation;
            set => saturation = value;
        }

        public float Brightness
        {
            get => brightness;
            set => brightness = value;
        }

        private void Awake()
        {
            // The handle's local position at load becomes the center of its allowed square, so it
            // must be read before any drag moves it.
            gradientDragStartPosition = gradientDragger.transform.localPosition;
            gradientDragCurrentPosition = gradientDragStartPosition;
            
            gradientDragger.OnManipulationStarted.AddListener(StartDragGradient);
            gradientDragger.OnManipulationEnded.AddListener(StopDragGradient);
            // Pointer down and pointer drag on the panel share one handler, so clicking or sliding
            // across the panel jumps the handle to the hit point.
            gradientMesh.GetComponent<PointerHandler>().OnPointerDown.AddListener(ClickGradientTexture);
            gradientMesh.GetComponent<PointerHandler>().OnPointerDragged.AddListener(ClickGradientTexture);
            
            // The panel gets its own material copy, which UpdateHue tints with the pure hue.
            gradientMeshMaterial = new Material(gradientMesh.material);
            gradientMesh.material = gradientMeshMaterial;
            
            hueSlider.OnValueUpdated.AddListener(UpdateHue);
        }

        private void Update()
        {
            // Clamping runs each frame only between the manipulator's start and end events, which
            // keeps the handle from being dragged outside its square.
            if (isGradientDragging)
            {
                ConstrainGradientDragging();                
            }
        }

        /// <summary>
        /// Clamps each axis of the handle separately to the start position plus or minus
        /// gradientDragMaxDistance, writes the clamped position back, derives saturation and
        /// brightness, and publishes the new color. Example with the start at local (0,0): a handle
        /// dragged to (0.7, -0.2) is clamped to (0.5, -0.2).
        /// </summary>
        private void ConstrainGradientDragging()
        {
            // Horizontal
            if (gradientDragger.transform.localPosition.x >= gradientDragStartPosition.x + gradientDragMaxDistance)
            {
                gradientDragCurrentPosition.x = gradientDragStartPosition.x + gradientDragMaxDistance;
            }
            else if (gradientDragger.transform.localPosition.x <=  gradientDragStartPosition.x - gradientDragMaxDistance)
            {
                gradientDragCurrentPosition.x = gradientDragStartPosition.x - gradientDragMaxDistance;
            }
            else
            {
                gradientDragCurrentPosition.x = gradientDragger.transform.localPosition.x;
            }
            
            // Vertical
            if (gradientDragger.transform.localPosition.y >= gradientDragStartPosition.y + gradientDragMaxDistance)
            {
                gradientDragCurrentPosition.y = gradientDragStartPosition.y + gradientDragMaxDistance;
            }
            else if (gradientDragger.transform.localPosition.y <= gradientDragStartPosition.y -  gradientDragMaxDistance)
            {
                gradientDragCurrentPosition.y = gradientDragStartPosition.y - gradientDragMaxDistance;
            }
            else
            {
                gradientDragCurrentPosition.y = gradientDragger.transform.localPosition.y;
            }

            gradientDragger.transform.localPosition = gradientDragCurrentPosition;
            
            // Both values use the absolute local coordinates, not the offset from the start. An x
            // of -0.5 gives saturation 1 and an x of 0.5 gives 0, while a y of -0.5 gives
            // brightness 0 and a y of 0.5 gives 1. For (0.5, -0.2), saturation is 0 and brightness
            // is 0.3.
            saturation = Mathf.Abs((gradientDragCurrentPosition.x) + gradientDragMaxDistance * -1);
            brightness = gradientDragCurrentPosition.y + gradientDragMaxDistance;
            
            ApplyColor(Color.HSVToRGB(hue, saturation, brightness));
        }

        private void ApplyColor(Color color)
        {
            // The color travels boxed in Data, and DrawingMenuController checks its type before
            // unboxing.
            AbsorberUIEventData eventData = new AbsorberUIEventData
            {
                Type = EventUIType.ChangeDrawingColor,
                Data = color
            };

            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.ChangeDrawingColor, eventData);
        }
        
        #region Callbacks

        private void ClickGradientTexture(MixedRealityPointerEventData eventData)
        {
            // Places the handle at the pointer's world-space hit point; the clamping step then
            // limits it in local space and updates the color.
            gradientDragger.transform.position = eventData.Pointer.Result.Details.Point;
            ConstrainGradientDragging();
        }

        private void StartDragGradient(ManipulationEventData eventData)
        {
            isGradientDragging = true;
        }

        private void StopDragGradient(ManipulationEventData eventData)
        {
            isGradientDragging = false;
        }

        /// <summary>
        /// A hue change tints the panel with the fully saturated, full-brightness hue, then
        /// republishes the color using the current saturation and brightness.
        /// </summary>
        private void UpdateHue(SliderEventData eventData)
        {
            hue = eventData.NewValue;
            gradientMeshMaterial.color = Color.HSVToRGB(hue, 1, 1);
            ApplyColor(Color.HSVToRGB(hue, saturation, brightness));
        }

        /// <summary>
        /// Required by IMixedRealityTouchHandler; only touch updates move the handle.
        /// </summary>
        public void OnTouchStarted(HandTrackingInputEventData eventData)
        {
        }

        public void OnTouchCompleted(HandTrackingInputEventData eventData)
        {
        }

        public void OnTouchUpdated(HandTrackingInputEventData eventData)
        {
            // Moves the handle to the touch input position in world space and clamps it just like
            // a drag.
            gradientDragger.transform.position = new Vector3(eventData.InputData.x, eventData.InputData.y, eventData.InputData.z);
            ConstrainGradientDragging();
        }

        #endregion
    }
}
