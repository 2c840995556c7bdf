/*
 * Adapts an MRTK Interactable and PressableButton pair to the app's generic button and
 * content-item interfaces. Awake forwards every Interactable click to OnButtonClick along with the
 * toggle state at that moment, so subscribers learn whether the checkbox is now on or off. Enable
 * and Disable switch the press component and the interactable together. InitializeBehavior sets
 * text, image, handlers, enabled state and starting toggle in one pass, so an instance can be
 * filled with new content.
 */
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Microsoft.MixedReality.Toolkit.UI;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Visual.Abstractions;
using _Absorber.Infrastructure.Utility.ContentPopulator;

namespace _Absorber.MRTK2App.Utility.AbstractionLinks
{
    [AbsLog]
    public partial class MrtkCheckboxButtonLink : MonoBehaviour, IGenericButton, IKillableComponent, IContentItemBehavior
    {
        [SerializeField] private PressableButton button = null;
        [SerializeField] private Interactable interactable = null;
        [SerializeField] private TextMeshPro buttonText = null;
        [SerializeField] private SpriteRenderer buttonRenderer = null;
        [field: SerializeField] public bool ignorePooling { get; protected set; } = false;
        public Action<bool> OnButtonClick { get; set; }

        public Action OnRightClick { get; set; }

        public string Text => buttonText.text;

        /// <summary>
        /// Delegates straight to the interactable; subscribers are told only through the OnClick
        /// forwarding set up in Awake.
        /// </summary>
        public bool IsToggled
        {
            get => interactable.IsToggled;
            set => interactable.IsToggled = value;
        }

        /// <summary>
        /// Changes only this link's own enabled flag, not the button or interactable that Enable
        /// and Disable switch.
        /// </summary>
        public bool IsEnabled { get => enabled; set => enabled = value; }

        public GameObject GameObject => gameObject;

        public Behaviour Behaviour => this;

        private ButtonConfigHelper _helper = null;

        void Awake()
        {
            // The helper may be missing; SetText and SetImage check it for null before turning it
            // off.
            _helper = GetComponent<ButtonConfigHelper>();

            // IsToggled is read inside the listener, so the value passed on is the state after the
            // interactable has handled the click.
            interactable.OnClick?.AddListener(() => {
                OnButtonClick?.Invoke(interactable.IsToggled);
            });
           
        }

        /// <summary>
        /// Disables onClickEvent from firing
        /// </summary>
        public void Disable()
        {
            if(interactable == null || button == null)
            {
                Logger.Error(this, "Button is misconfigured and missing its interactable");
                return;
            }
            // A checkbox that is on is switched off first, so a disabled toggle is not left
            // showing as selected.
            if (interactable?.ButtonMode == SelectionModes.Toggle && interactable.IsToggled)
            {
                interactable.IsToggled = false;
            }

            button.enabled = false;
            interactable.IsEnabled = false;
        }
        /// <summary>
        /// imageId is not used; the sprite always goes to the single renderer.
        /// </summary>
        public void SetImage(int imageId, Sprite texture)
        {
            SetImage(texture);
        }
        /// <summary>
        /// Enables onClickEvent to firing
        /// </summary>
        public void Enable()
        {
            if (interactable == null || button == null)
            {
                Logger.Error(this, "Button is misconfigured and missing its interactable");
                return;
            }
            button.enabled = true;
            interactable.IsEnabled = true;
        }
        public void SetText(string text)
        {
            buttonText.text = text;
            if (_helper != null)
                _helper.enabled = false;
        }
        public void SetImage(Sprite texture)
        {
            // With no renderer assigned the call does nothing, and the helper stays enabled.
            if (buttonRenderer == null)
                return;

            if (_helper != null)
                _helper.enabled = false;
            buttonRenderer.sprite = texture;
        }

        public void TriggerClick()
        {
            interactable.TriggerOnClick();
        }

        public void RegisterInteraction(Action<bool> callback)
        {
            OnButtonClick += callback;
        }

        public void RegisterRightClickInteraction(Action callback)
        {
        }

        public void InitializeBehavior(IContentItemCreationArguments creationArguments)
        {
            // Text takes precedence over Name; when both are null the label becomes empty.
            SetText(creationArguments.Text ?? creationArguments.Name ?? string.Empty);
            SetImage(creationArguments.Image);

            // Reset handlers before registering
            OnButtonClick = null;
            OnRightClick = null;
            // Enable runs every time, so a button that was disabled earlier becomes usable again.
            Enable();
            // OnPressed is registered only when the item is pressable and has a handler; otherwise
            // no listener is attached to clicks.
            if (creationArguments is { Pressable: true, OnPressed: not null })
            {
                RegisterInteraction(creationArguments.OnPressed);
            }

            // The starting state is applied last, after the handlers have been reset and
            // registered.
            IsToggled = creationArguments.InitialState;
        }
    }
}
