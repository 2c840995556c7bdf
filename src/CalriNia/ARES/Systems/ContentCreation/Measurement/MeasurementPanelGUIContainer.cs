using System;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    /// <summary>
    /// Class that holds all the relevant usages for SystemType and GUIElements Parameters inside of a MeasurementPanelGUIProfile. 
    /// Currently needed for instantiation in the GUI Actions and Controllers. 
    /// </summary>
    [Serializable]
    public class MeasurementPanelGUIContainer : BaseCalnoDexGUIContainer
    {
        /// <summary>
        /// These private fields hide the base fields of the same names, and
        /// PassParametersToParentClassContainer copies them across through base. Only types that
        /// implement IMeasurementPanelGUIController can be chosen as the controller.
        /// </summary>
        [SerializeField]
        [ImplementsAttribute(typeof(IMeasurementPanelGUIController), TypeGrouping.None)]
        private SystemType _GUIController;

        [SerializeField]
        private MeasurementPanelGUIProfile _GUIProfile;
        public MeasurementPanelGUIProfile GUIProfile => _GUIProfile;

        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}
