/*
 * Turns off placement mode when a click lands on this element but not on one of its child objects,
 * then passes the click to the base handler.
 */
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public class GlobalPointerObjectToPlaceController
        : CalriNiaGUIElement
    {
        #region Fields

        [SerializeField]
        private ObjectToPlaceHandler _handler;

        #endregion
        #region Methods

        private void Awake()
        {
            // If no handler is assigned in the inspector, falls back to one on the same
            // GameObject.
            if (!_handler)
            {
                _handler = GetComponent<ObjectToPlaceHandler>();
            }
        }
        public override void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
            // A click on a child stays with that child and leaves placement running.
            if (IsChildGameObjectTargetedByPointer(eventData))
            {
                return;
            }

            _handler.IsActive = false;

            base.OnPointerClicked(eventData);
        }

        #endregion
    }
}
