/*
 * Three-button radio group for choosing one axis. Initialize wires each button to a handler that
 * only reports its axis to the single callback. Only the SelectedValue setter switches the
 * buttons' toggled states and stores the axis, so a caller must write the reported axis back for
 * the highlight to follow a click.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;
using UnityEngine.Animations;

namespace CalriNia.ARES.GlobalGUI.Toggles
{
    public class AxisRadioToggleGroup : CalriNiaGUIElement
    {
        [SerializeField]
        private CalriNiaAction _x;

        [SerializeField]
        private CalriNiaAction _y;

        [SerializeField]
        private CalriNiaAction _z;

        private Axis _selectedValue;

        public Axis SelectedValue
        {
            get => _selectedValue;
            set => SetCurrentlySelectedId(value);
        }

        private event EventHandler<Axis> OnValueChanged;

        /// <summary>
        /// For X, Y or Z exactly one button ends up toggled on; any other Axis value leaves all
        /// three off.
        /// </summary>
        private void SetCurrentlySelectedId(Axis axis)
        {
            _x.SetToggledState(axis.Equals(Axis.X));
            _y.SetToggledState(axis.Equals(Axis.Y));
            _z.SetToggledState(axis.Equals(Axis.Z));

            _selectedValue = axis;
        }

        public void Initialize(EventHandler<Axis> callback)
        {
            _x.SetAction(HandleX);
            _y.SetAction(HandleY);
            _z.SetAction(HandleZ);

            OnValueChanged = callback;
        }

        private void HandleX()
        {
            OnValueChanged?.Invoke(this, Axis.X);
        }

        private void HandleY()
        {
            OnValueChanged?.Invoke(this, Axis.Y);
        }

        private void HandleZ()
        {
            OnValueChanged?.Invoke(this, Axis.Z);
        }
    }
}
