/*
 * Lets a measurement part be moved by pointer input while keeping this element's own GUI handling.
 * Each pointer event goes first to the Moveable and then to the base element. Focus enter and exit
 * run the base handling first and then raise UnityEvents set in the Inspector. The bounding box
 * and collider are only exposed for other code to use.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.MRTK.BoundingBox;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MoveableMeasurementPart : CalriNiaGUIElement
    {
        [SerializeField]
        private Moveable _movable;

        [SerializeField]
        private BoundingBox _boundingBox;

        [SerializeField]
        private Collider _collider;

        [SerializeField]
        private UnityEvent _onFocusEnterEvent;

        [SerializeField]
        private UnityEvent _onFocusExitEvent;

        public Moveable Movable => _movable;
        public BoundingBox BoundingBox => _boundingBox;
        public Collider Collider => _collider;

        /// <summary>
        /// Every pointer override below sends the event to the Moveable before the base class, so
        /// the movement sees the event first.
        /// </summary>
        public override void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            Movable.OnPointerDown(eventData);

            base.OnPointerDown(eventData);
        }

        public override void OnPointerUp(MixedRealityPointerEventData eventData)
        {
            Movable.OnPointerUp(eventData);

            base.OnPointerUp(eventData);
        }

        public override void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
            Movable.OnPointerDragged(eventData);

            base.OnPointerDragged(eventData);
        }

        public override void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
            Movable.OnPointerClicked(eventData);

            base.OnPointerClicked(eventData);
        }

        /// <summary>
        /// Base focus handling completes before the Inspector event runs; ?. skips a null event
        /// field.
        /// </summary>
        public override void OnFocusEnter(FocusEventData eventData)
        {
            base.OnFocusEnter(eventData);

            _onFocusEnterEvent?.Invoke();
        }

        public override void OnFocusExit(FocusEventData eventData)
        {
            base.OnFocusExit(eventData);

            _onFocusExitEvent?.Invoke();
        }
    }
}
