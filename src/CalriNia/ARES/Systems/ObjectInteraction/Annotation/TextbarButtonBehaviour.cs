/*
 * Shows a delete button while the user focuses this text bar. On focus exit, instead of hiding the
 * button at once, it starts the delete button's hide coroutine.
 */
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.ARES.Systems.ContentCreation.Measurement;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class TextbarButtonBehaviour : CalriNiaGUIElement
    {
        [SerializeField]
        private DeleteButtonBehaviour _buttonBehaviour;

        /// <summary>
        /// The base handler runs first, then the delete button is shown.
        /// </summary>
        public override void OnFocusEnter(FocusEventData eventData)
        {
            base.OnFocusEnter(eventData);
            _buttonBehaviour.ShowDeleteButton();
        }

        public override void OnFocusExit(FocusEventData eventData)
        {
            base.OnFocusExit(eventData);
            _buttonBehaviour.StartHideDeleteButtonCoroutine();
        }
    }
}
