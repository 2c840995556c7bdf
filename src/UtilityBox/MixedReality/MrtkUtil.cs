/*
 * Provides extension helpers for MRTK objects. Some lock or limit the movement, rotation and scale
 * constraints of a manipulated object. Others show, hide or fetch a button's root object and
 * bridge an Interactable's toggle receiver to a bool callback. The rest switch the pointer objects
 * of input controllers on or off. The constraint helpers return early when IsNull reports the
 * component missing. The button helpers treat the Interactable's parent GameObject as the button.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.CameraSystem;
using UnityEngine;

namespace UtilityBox.MixedReality
{
    public static class MrtkUtil
    {
        public static void FreezeMovement(this MoveAxisConstraint moveAxisConstraint, bool freezeMove, bool debugLog = false)
        {
            if (moveAxisConstraint.IsNull(debugLog))
            {
                return;
            }
            
            AxisFlags axisFlags = 0;
            axisFlags = axisFlags.SetAllFlags(freezeMove);
            // The mask is built from zero and assigned as a whole, so any earlier per-axis
            // constraint is replaced rather than merged.
            moveAxisConstraint.ConstraintOnMovement = axisFlags;
        }

        public static void FreezeRotation(this RotationAxisConstraint rotationAxisConstraint, bool freezeRotation, bool debugLog = false)
        {
            if (rotationAxisConstraint.IsNull(debugLog))
            {
                return;
            }
            
            AxisFlags axisFlags = 0;
            axisFlags = axisFlags.SetAllFlags(freezeRotation);
            // As with movement, the whole rotation mask is overwritten.
            rotationAxisConstraint.ConstraintOnRotation = axisFlags;
        }

        public static void FreezeScale(this MinMaxScaleConstraint minMaxScaleConstraint, float fixedScaleValue)
        {
            // Sets both limits to the same value and turns relative mode off. For example, 1.5
            // pins the limits to exactly 1.5.
            ClampScale(minMaxScaleConstraint ,fixedScaleValue, fixedScaleValue, false);
        }

        public static void ClampScale(this MinMaxScaleConstraint minMaxScaleConstraint, float minScale, float maxScale, bool relativeToInitialState)
        {
            if (minMaxScaleConstraint.IsNull())
            {
                return;
            }
            
            minMaxScaleConstraint.ScaleMinimum = minScale;
            minMaxScaleConstraint.ScaleMaximum = maxScale;
            minMaxScaleConstraint.RelativeToInitialState = relativeToInitialState;
        }

        public static void SetActiveButton(this Interactable interactable, bool active = true, bool debubLog = true)
        {
            if(interactable != null && interactable.transform.parent != null)
            {
                // The parent, not the Interactable's own object, is switched, so the whole button
                // visual is hidden or shown.
                interactable.transform.parent.gameObject.SetActive(active);
                return;
            }

            if(debubLog)
            {
                Debug.Log("interactable or parent object is null ");
            }
        }

        public static GameObject GetButtonObject(this Interactable interactable, bool debubLog = true)
        {
            if(interactable != null && interactable.transform.parent != null)
            {
                return interactable.transform.parent.gameObject;
            }

            if (debubLog)
            {
                Debug.Log("interactable or parent object is null ");
            }

            return null;
        }

        public static void SetButtonObjectRef(this Interactable interactable, ref GameObject buttonObjectRefToSet)
        {
            // Only fills a reference that is still empty, so an existing assignment is kept. The
            // lookup logs if the parent is missing.
            if (buttonObjectRefToSet == null)
            {
                var buttonObject = interactable.GetButtonObject();
                buttonObjectRefToSet = buttonObject;
            }
        }

        public static void AddOnToggleReceiver(this Interactable interactable, Action<bool> onToggleChanged)
        {
            // Reuses an existing toggle receiver so repeated calls don't stack receivers. However,
            // each call still adds two more listeners, so calling twice invokes the callback twice
            // per change.
            var onToggleReceiver = interactable.GetReceiver<InteractableOnToggleReceiver>();

            if (onToggleReceiver == null)
            {
                onToggleReceiver = interactable.AddReceiver<InteractableOnToggleReceiver>();
            }

            if (interactable.ButtonMode != SelectionModes.Toggle)
            {
                // Only logs; the listeners below are still attached even when the mode is wrong.
                Debug.LogError("[ButtonMode] must set to [SelectionModes.Toggle] to make the toggle event work. Also [CanSelect] & [CanDeselect] in inspector must set to [true]");
            }

            // Select maps to true and deselect to false.
            onToggleReceiver.OnSelect.AddListener(() => onToggleChanged.Invoke(true));
            onToggleReceiver.OnDeselect.AddListener(() => onToggleChanged.Invoke(false));
        }
        
        public static void SetEnablePointers(this IEnumerable<IMixedRealityController> controllers, bool enable)
        {
            foreach (var eachController in controllers)
            {
                eachController.SetEnablePointers(enable);
            }
        }
        
        public static void SetEnablePointers(this IMixedRealityController controller, bool enable)
        {
            MonoBehaviour pointerMono;
            foreach (var eachPointer in controller.InputSource.Pointers)
            {
                // Pointers without a MonoBehaviour leave pointerMono null and are skipped.
                eachPointer.TryGetMonoBehaviour(out pointerMono);
                if (pointerMono != null)
                {
                    pointerMono.SetActiveGameObject(enable);
                }
            }
        }
    }
}
