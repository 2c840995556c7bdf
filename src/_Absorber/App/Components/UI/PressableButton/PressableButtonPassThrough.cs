using UnityEngine;

namespace _Absorber.App.Components.UI.PressableButton

{
    /// <summary>
    /// Holds those parts of the MRTK <see cref="Microsoft.MixedReality.Toolkit.UI.PressableButton"/> object that are needed for the custom popup system.
    /// Set visual feedback in the popup.
    /// </summary>
    public class PressableButtonPassThrough : MonoBehaviour
    {
        public GameObject FrontPlate;
        public GameObject BackPlate;
        public GameObject BackPlateToggleState;
    }
}
