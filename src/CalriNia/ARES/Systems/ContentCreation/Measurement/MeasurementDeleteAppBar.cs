/*
 * GUI element that exposes its serialized delete button Interactable through a read-only property.
 */
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MeasurementDeleteAppBar : CalriNiaGUIElement
    {
        public Interactable DeleteButton => _deleteButton;
        [SerializeField] private Interactable _deleteButton;
    }
}
