/*
 * Wraps a factor slider, its value label and one button. Initialize configures the slider and
 * binds the button to a caller-supplied callback, and UpdateGUI mirrors ExplosionParamters.Factor
 * into the controls.
 */
using CalriNia.ARES.GlobalGUI.Slider;
using CalriNia.VeldeLin.Definitions.UserInterface;
using System;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion
{
    public class FactorSlider : MonoBehaviour
    {
        [SerializeField]
        protected CalriNiaSlider _factorSlider;
        [SerializeField]
        protected TextMeshProUGUI _factorValueLabel;
        [SerializeField]
        protected CalriNiaAction _attachButton;

        public virtual void Initialize(CalriNiaSliderParamters paramters, Action buttonCallback)
        {
            _factorSlider.Initialize(paramters);
            _attachButton.SetAction(buttonCallback);
        }

        public virtual void UpdateGUI(ExplosionParamters paramters, bool canExplode)
        {
            // Setting the value without notification avoids firing SetFactor again.
            _factorSlider.SetValueWithoutNotify(paramters.Factor);
            _factorSlider.SetInteractable(canExplode);
            // "F1" shows one decimal, so 0.46 appears as "0.5" and 1 appears as "1.0".
            _factorValueLabel.text = paramters.Factor.ToString("F1");
        }
    }
}
