/*
 * An abstract base for GUI components that implements the MRTK pointer, focus, input, action,
 * speech, touch, vector and pose handler interfaces. By default it marks every received event as
 * used, so a GUI element consumes those events and MRTK does not pass them on to other handlers.
 * Subclasses override only the virtual handlers they need. The class also offers two helpers. One
 * tells whether an event's pointer currently targets this object or one of its descendants. The
 * other assigns a localized string, optionally with arguments, to the first LocalizeStringEvent
 * found under a given object.
 */
namespace CalriNia.VeldeLin.Core.GUI
{
    using System.Linq;
    using Microsoft.MixedReality.Toolkit.Input;
    using Microsoft.MixedReality.Toolkit.Utilities;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.Localization;
    using UnityEngine.Localization.Components;

    public abstract class CalriNiaGUIElement : MonoBehaviour, ICalriNiaGUIElement, IMixedRealityPointerHandler, IMixedRealityFocusChangedHandler,
                                                IMixedRealityFocusHandler, IMixedRealityInputHandler, IMixedRealitySpeechHandler,
                                                IMixedRealityTouchHandler, IMixedRealityInputHandler<Vector2>, 
                                                IMixedRealityInputHandler<Vector3>, IMixedRealityInputHandler<MixedRealityPose>,
                                                IMixedRealityInputActionHandler
    {
        public GameObject GameObject => this.gameObject;

        /// <summary>
        /// Uses Unity's object-to-bool conversion, so this becomes false once the component is
        /// destroyed, even while a C# reference to it remains.
        /// </summary>
        public bool Exists => this;

        /// <summary>
        /// Adding the Input Handlers here, as they would not be when a GUI element is not interactable
        /// REMARK: When an element is interactable you can even override this in the child implementations
        ///         where you only set appropriate Input Handlers and leave all others uncommented
        /// </summary>

#region Input Handling Pointer

        public virtual void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            // Every default handler consumes its event. A subclass that overrides a handler
            // without calling base leaves that event unused, so it can continue to other handlers.
            eventData.Use();
        }

        public virtual void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
            eventData.Use();
        }

        public virtual void OnPointerUp(MixedRealityPointerEventData eventData)
        {
            eventData.Use();
        }

        public virtual void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
            eventData.Use();
        }
#endregion Input Handling Pointer


#region Input Handling Focus

        public virtual void OnBeforeFocusChange(FocusEventData eventData)
        {
            eventData.Use();
        }

        public virtual void OnFocusChanged(FocusEventData eventData)
        {
            eventData.Use();
        }

        public virtual void OnFocusEnter(FocusEventData eventData)
        {
            eventData.Use();
        }

        public virtual void OnFocusExit(FocusEventData eventData)
        {
            eventData.Use();
        }
#endregion Input Handling Focus


#region Input Handling Input

        public virtual void OnInputUp(InputEventData eventData)
        {
            eventData.Use();
        }

        public virtual void OnInputDown(InputEventData eventData)
        {
            eventData.Use();
        }
#endregion Input Handling Input


#region Input Handling Input Actions

        public virtual void OnActionStarted(BaseInputEventData eventData)
        {
            eventData.Use();
        }

        public virtual void OnActionEnded(BaseInputEventData eventData)
        {
            eventData.Use();
        }
#endregion Input Handling Input Actions


#region Input Handling Speech

        public virtual void OnSpeechKeywordRecognized(SpeechEventData eventData)
        {
            eventData.Use();
        }
#endregion Input Handling Speech


#region Input Handling Touch

        public virtual void OnTouchStarted(HandTrackingInputEventData eventData)
        {
            eventData.Use();
        }

        public virtual void OnTouchCompleted(HandTrackingInputEventData eventData)
        {
            eventData.Use();
        }

        public virtual void OnTouchUpdated(HandTrackingInputEventData eventData)
        {
            eventData.Use();
        }
#endregion Input Handling Touch


#region Input Handling two Dimensional

        public virtual void OnInputChanged(InputEventData<Vector2> eventData)
        {
            eventData.Use();
        }
#endregion Input Handling two Dimensional


#region Input Handling three Dimensional

        public virtual void OnInputChanged(InputEventData<Vector3> eventData)
        {
            eventData.Use();
        }
#endregion Input Handling three Dimensional


#region Input Handling Pose

        public virtual void OnInputChanged(InputEventData<MixedRealityPose> eventData)
        {
            eventData.Use();
        }
#endregion Input Handling Pose

        /// <summary>
        /// Returns true when any pointer of the event currently targets this GameObject or a
        /// descendant; Transform.IsChildOf also counts the transform itself. Null targets are
        /// ignored, and unsupported event types or an empty pointer list give false.
        /// </summary>
        protected bool IsChildGameObjectTargetedByPointer(BaseEventData eventData)
        {
            if (!TryGetCurrentPointerTarget(eventData, out var currentPointerTargets))
            {
                return false;
            }

            if (currentPointerTargets == null || currentPointerTargets.Length == 0)
            {
                return false;
            }

            return currentPointerTargets
                   .Where(pointerTarget => pointerTarget != null)
                   .Any(pointerTarget => pointerTarget.transform.IsChildOf(this.transform));
        }
        
        private bool TryGetCurrentPointerTarget(BaseEventData eventData, out GameObject[] currentPointerTargets)
        {
            switch (eventData)
            {
                // The pointer case must stay ahead of the BaseInputEventData case, because MRTK
                // pointer events derive from that broader type and would otherwise match it
                // instead.
                case MixedRealityPointerEventData mixedRealityPointerEventData:
                    currentPointerTargets = new[] { mixedRealityPointerEventData.Pointer.Result.CurrentPointerTarget };
                    return true;

                case FocusEventData mixedRealityFocusEventData:
                    currentPointerTargets = new[] { mixedRealityFocusEventData.Pointer.Result.CurrentPointerTarget };
                    return true;

                // Other input events can come from a source with several pointers, so one target
                // is collected per pointer of the input source.
                case BaseInputEventData baseInputEventData:
                    var pointers = baseInputEventData.InputSource.Pointers;
                    var length = pointers.Length;
                    currentPointerTargets = new GameObject[length];

                    for (var i = 0; i < length; i++)
                    {
                        // A pointer without a raycast result contributes null, which
                        // IsChildGameObjectTargetedByPointer filters out.
                        currentPointerTargets[i] = pointers[i].Result != null ? pointers[i].Result.CurrentPointerTarget : null;
                    }

                    return true;

                default:
                    currentPointerTargets = null;
                    return false;
            }
        }
        
        /// <summary>
        /// Does nothing when the parent is null or has no LocalizeStringEvent. The search includes
        /// inactive children and takes the first component found, so only one text is updated.
        /// </summary>
        protected void AddLocaIDToLocalizedContent(GameObject localizedContentParent, LocalizedString localizedString)
        {
            if (localizedContentParent == null)
            {
                return;
            }

            var localizeStringEvent = localizedContentParent.GetComponentInChildren<LocalizeStringEvent>(includeInactive: true);

            if (localizeStringEvent == null)
            {
                return;
            }

            localizeStringEvent.StringReference = localizedString;
        }

        /// <summary>
        /// Assigns the string first. Then, only if arguments were passed, sets them on the
        /// LocalizedString and refreshes it so the text shows the substituted values. Example:
        /// passing "3" gives Arguments containing the single object "3". The arguments are applied
        /// even when no LocalizeStringEvent was found.
        /// </summary>
        protected void AddLocaIDToLocalizedContent(GameObject localizedContentParent, LocalizedString localizedString, params string[] dynamicParameters)
        {
            AddLocaIDToLocalizedContent(localizedContentParent, localizedString);

            // Converted to a list of objects because Arguments holds objects; with no arguments,
            // any previously set arguments are left in place.
            var dynamicParametersList = dynamicParameters.ToList<object>();

            if (dynamicParametersList.Count == 0)
            {
                return;
            }

            localizedString.Arguments = dynamicParametersList;
            localizedString.RefreshString();
        }

        /// <summary>
        /// Virtual so that subclasses can add teardown; the base version does nothing.
        /// </summary>
        public virtual void OnDestroy()
        {

        }
    }
}
