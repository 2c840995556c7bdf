/*
 * While enabled, registers with the MRTK input system as a focus handler. It forwards each focus
 * enter or exit, after the base GUI handling, as an event carrying the newly focused or previously
 * focused object. Disabling the component unregisters it, so no events are raised while it is off.
 */
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using System;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts.UI
{
    public class ClipFocusProvider : CalriNiaGUIElement
    {
        public event Action<GameObject> FocusEntered;
        public event Action<GameObject> FocusExit;

        private void OnEnable() => CoreServices.InputSystem.RegisterHandler<IMixedRealityFocusHandler>(this);
        private void OnDisable() => CoreServices.InputSystem.UnregisterHandler<IMixedRealityFocusHandler>(this);

        public override void OnFocusEnter(FocusEventData eventData)
        {
            base.OnFocusEnter(eventData);

            FocusEntered?.Invoke(eventData.NewFocusedObject);
        }

        public override void OnFocusExit(FocusEventData eventData)
        {
            base.OnFocusExit(eventData);

            FocusExit?.Invoke(eventData.OldFocusedObject);
        }
    }
}
