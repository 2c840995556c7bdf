/*
 * Wraps a Doozy UISelectable as a generic button. Left clicks reach OnButtonClick along with the
 * toggle's current on/off state, and right and middle clicks reach OnRightClick. The click
 * listeners are attached one frame after Awake, so until that frame no callback fires and
 * TriggerClick does nothing. InitializeBehavior prepares a pooled or populated item by clearing
 * both callbacks and applying text, image and toggle state. Enable and Disable switch the toggle's
 * interactability and tint the text and toggle icon white or gray.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager.Components;
using Microsoft.Extensions.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Logger = AbsLogAttribute;

namespace _Absorber.App.Utility.UI
{
    [Logger]
    public partial class DoozyButtonLink : MonoBehaviour, IGenericButton, IKillableComponent, IContentItemBehavior
    {
        [SerializeField]
        private UISelectable toggle;

        [SerializeField]
        private TMP_Text buttonText;

        [SerializeField]
        private Graphic toggleIcon;

        /// <summary>
        /// Graphics addressed by SetImage(int, Sprite) with ids from 1 upward; only entries that
        /// are Image components can take a sprite.
        /// </summary>
        [SerializeField]
        private Graphic[] additionalIcons = Array.Empty<Graphic>();

        [SerializeField]
        private Image buttonRenderer;

        private readonly Color _enabledColor = Color.white;
        private readonly Color _disabledColor = Color.gray;

        /// <summary>
        /// Assigned in AwakeAsync after the skipped frame and null before it, which makes
        /// TriggerClick a no-op during that time.
        /// </summary>
        private IPointerClickHandler _clickHandler;

        public string Text => buttonText.text;

        public Action<bool> OnButtonClick { get; set; }
        public Action OnRightClick { get; set; }

        public bool IsToggled
        {
            get => toggle.isOn;
            set => toggle.isOn = value;
        }

        /// <summary>
        /// Changes the component's enabled flag, unlike Enable and Disable, which change
        /// interactable and the colours.
        /// </summary>
        public bool IsEnabled
        {
            get => toggle.enabled;
            set => toggle.enabled = value;
        }

        /// <summary>
        /// The field target makes Unity serialize the auto-property's backing field, so the value
        /// is set in the inspector.
        /// </summary>
        [field: SerializeField]
        public bool ignorePooling { get; private set; }

        public GameObject GameObject => gameObject;
        public Behaviour Behaviour => this;

        private void Awake()
        {
            // destroyCancellationToken stops the delayed setup if the object is destroyed during
            // the skipped frame.
            AwakeAsync(destroyCancellationToken).Forget();
        }

        private async UniTaskVoid AwakeAsync(System.Threading.CancellationToken token)
        {
            // Skip a single frame to let other Awake calls such as Doozy's finish
            await UniTask.DelayFrame(1, cancellationToken: token).SuppressCancellationThrow();

            // SuppressCancellationThrow returns instead of throwing, so cancellation must be
            // checked here before the toggle is touched.
            if (token.IsCancellationRequested)
                return;

            // The lambdas read OnButtonClick and OnRightClick at click time, so callbacks replaced
            // later, as InitializeBehavior does, take effect without re-adding listeners.
            toggle.onClickEvent?.AddListener(() => OnButtonClick?.Invoke(toggle.isOn));
            toggle.onRightClickEvent?.AddListener(() => OnRightClick?.Invoke());
            // Middle clicks are routed to the same callback as right clicks.
            toggle.onMiddleClickEvent?.AddListener(() => OnRightClick?.Invoke());

            _clickHandler = toggle as IPointerClickHandler;
        }


        public void Disable()
        {
            if (toggle == null)
            {
                Logger.Error(this, "Button is misconfigured and missing its toggle");
                return;
            }

            toggle.interactable = false;
            UpdateButtonVisuals(false);
        }


        public void SetImage(int imageId, Sprite texture)
        {
            switch (imageId)
            {
                case -1:
                    SetAllAdditionalSprites(texture);
                    break;
                case 0:
                    SetImage(texture);
                    break;
            }

            // Subtract one for the button icon offset. Because the first object isn't stored in the array
            imageId--;
            // After the decrement, ids 0 and -1 (already handled by the switch) fall below zero
            // and return here; id 3 reaches additionalIcons[2], and ids past the array are
            // ignored.
            if (imageId < 0 || imageId >= additionalIcons.Length)
                return;

            var getImage = additionalIcons[imageId];
            if (getImage == null || getImage is not Image renderer)
                return;

            renderer.sprite = texture;
        }

        public void Enable()
        {
            if (toggle == null)
            {
                Logger.Error(this, "Button is misconfigured and missing its toggle");
                return;
            }

            toggle.interactable = true;
            UpdateButtonVisuals(true);
        }

        private void SetAllAdditionalSprites(Sprite sprite)
        {
            foreach (var icon in additionalIcons)
            {
                if (icon == null)
                    continue;

                if (icon is not Image renderer)
                    continue;

                renderer.sprite = sprite;
            }
        }

        /// <summary>
        /// True gives white and false gives gray; unassigned text or icon fields are skipped.
        /// </summary>
        private void UpdateButtonVisuals(bool state)
        {
            if (buttonText != null)
                buttonText.color = state ? _enabledColor : _disabledColor;

            if (toggleIcon != null)
                toggleIcon.color = state ? _enabledColor : _disabledColor;
        }


        public void SetText(string text)
        {
            if (buttonText == null) return;

            buttonText.text = text;
        }

        public void SetImage(Sprite texture)
        {
            if (toggleIcon == null || toggleIcon is not Image renderer)
                return;

            renderer.sprite = texture;
        }

        public void RegisterInteraction(Action<bool> callback)
        {
            OnButtonClick += callback;
        }

        public void RegisterRightClickInteraction(Action callback)
        {
            OnRightClick += callback;
        }

        public void TriggerClick()
        {
            // Sends a synthetic click built without an EventSystem, so the toggle runs its own
            // click handling, which in turn invokes OnButtonClick through the listener.
            _clickHandler?.OnPointerClick(new PointerEventData(null));
        }

        public void TriggerOnButtonClick(bool state = true)
        {
            OnButtonClick?.Invoke(state);
        }

        /// <summary>
        /// Both callbacks are cleared first so a reused item keeps no handlers from its previous
        /// use; the text falls back from Text to Name to an empty string.
        /// </summary>
        public void InitializeBehavior(IContentItemCreationArguments creationArguments)
        {
            OnButtonClick = null;
            OnRightClick = null;

            SetText(creationArguments.Text ?? creationArguments.Name ?? string.Empty);
            SetImage(creationArguments.Image);
            Enable();

            // OnPressed is registered only when the item is pressable and the callback is present.
            if (creationArguments is { Pressable: true, OnPressed: not null })
                RegisterInteraction(creationArguments.OnPressed);

            IsToggled = creationArguments.InitialState;
        }
    }
}
