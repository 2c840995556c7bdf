/*
 * Forwards an ObjectManipulator's manipulation and hover events on the same GameObject to
 * overridable methods, for subclasses that must define what manipulation start and end do. Awake
 * caches the manipulator, then OnEnable and OnDisable add and remove the same four listeners in
 * matching pairs, so re-enabling does not stack duplicate subscriptions. Hover and pointer
 * callbacks do nothing unless overridden.
 */
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace _Absorber.MRTK2App.Interactables.Impl
{
    /// <summary>
    /// The required component makes GetComponent in Awake find a manipulator, which OnEnable and
    /// OnDisable use without a null check.
    /// </summary>
    [RequireComponent(typeof(ObjectManipulator))]
    public abstract class AbsorberInteractable : MonoBehaviour, Abstract.IAbsorberInteractable, IMixedRealityPointerHandler
    {
        protected ObjectManipulator manipulator;

        public abstract void OnManipulationStart(ManipulationEventData data);
        public abstract void OnManipulationEnd(ManipulationEventData data);

        public virtual void OnHoverEnd(ManipulationEventData data)
        {
        }

        public virtual void OnHoverStart(ManipulationEventData data)
        {
        }

        public virtual void OnPointerDown(MixedRealityPointerEventData eventData)
        {
        }

        public virtual void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(MixedRealityPointerEventData eventData)
        {
        }

        public virtual void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
        }

        protected virtual void Awake()
        {
            manipulator = GetComponent<ObjectManipulator>();
        }

        /// <summary>
        /// Unity calls Awake before the first OnEnable, so manipulator is already cached here;
        /// overrides need to call the base to keep these subscriptions.
        /// </summary>
        protected virtual void OnEnable()
        {
            manipulator.OnManipulationStarted.AddListener(OnManipulationStart);
            manipulator.OnManipulationEnded.AddListener(OnManipulationEnd);
            manipulator.OnHoverEntered.AddListener(OnHoverStart);
            manipulator.OnHoverExited.AddListener(OnHoverEnd);
        }

        protected virtual void OnDisable()
        {
            manipulator.OnManipulationStarted.RemoveListener(OnManipulationStart);
            manipulator.OnManipulationEnded.RemoveListener(OnManipulationEnd);
            manipulator.OnHoverEntered.RemoveListener(OnHoverStart);
            manipulator.OnHoverExited.RemoveListener(OnHoverEnd);
        }
    }
}
