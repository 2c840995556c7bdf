using System;

using CalriNia.VeldeLin.Utilities;

using Microsoft.MixedReality.Toolkit.UI;

using UnityEngine;
using UnityEngine.Events;

namespace CalriNia.ARES.Systems.FileBrowser
{
    /// <summary>
    /// This class can be used instead of a PspsMRTKButton or InteractableButton.
    /// It has the same action variable which should be used is you want to add a unityaction with parameters.
    /// Same goes for the onClick variable. 
    /// You can use it in unity by dragging the Prefabs Button_Rect_Horizontal_Fill_Default or the Button_Rect_Center_Fill_Default and adding it to a scene.
    /// It is highly recommended to use the prefab that is added to the ARES GUI prefab instead.
    /// </summary>
    public class  FileButtonGUIBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Interactable _interactable;

        public UnityEvent OnClick { get => Interactable.OnClick; set => Interactable.OnClick = value; }

        public Interactable Interactable => GetInteractable();

        private Interactable GetInteractable()
        {
            // The inspector reference takes priority. Without it, the child search runs again on
            // every access, because its result is not stored.
            if (!_interactable) return GetComponentInChildren<Interactable>();

            return _interactable;
        }

        private void SetOnClick(UnityEvent onClick)
        {
            Interactable.OnClick = onClick;
        }

        /// <summary>
        /// Adds a new listener to the button. It has one action for a void. This is given
        /// instead of a unityaction because of the excessive garbage it generates.
        /// </summary>
        public void AddListener(Action action)
        {
            // The action is wrapped in a lambda so it fits the parameterless UnityAction signature
            // that the listener expects.
            OnClick.AddListener(() => { action(); });
            SetOnClick(OnClick);
        }
    }
}
