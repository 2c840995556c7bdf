/*
 * Measurement part that runs OnPointerClickedAction only for clicks whose MRTK input action
 * matches the configured one.
 */
using System;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class ClickableMoveableMeasurementPart : MoveableMeasurementPart
    {
        public Action OnPointerClickedAction { get; set; }

        [SerializeField] private MixedRealityInputAction _onPointerClickedMRTKAction;

        public override void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
            if (eventData.MixedRealityInputAction == _onPointerClickedMRTKAction)
            {
                OnPointerClickedAction?.Invoke();
            }

            // The base click handling runs for every click, matching or not.
            base.OnPointerClicked(eventData);
        }
    }
}
