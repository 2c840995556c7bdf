using System;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.InputService
{
    /// <summary>
    /// Contains an input action and the input event data it was raised with.
    /// </summary>
    public class InputActionEventArgs : EventArgs
    {
        /// <summary>
        /// Both start null; whoever raises the event must set them.
        /// </summary>
        public BaseInputEventData BaseInputEventData { get; set; }
        public MixedRealityInputAction MixedRealityInputAction { get; set; }
    }
    
}
