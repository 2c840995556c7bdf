/*
 * Drives the hand-capture panel. Drop-downs set a countdown length and a hand side, and a selector
 * sets a colour. The user then presses the capture button. A press does nothing when the mediator
 * reports that the maximum number of hands is reached or that no hands are found. Otherwise a
 * timer of the chosen length starts, shows whole seconds on the HUD, and raises
 * CaptureHandMeshUiButtonClick when it completes. Side and colour choices go straight out through
 * the actions object that the controller sets through Initialize. Disabling the panel hides the
 * HUD text and stops the countdown.
 */
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using Microsoft.MixedReality.Toolkit.UI;
using UtilityBox;
using UtilityBox.MixedReality;
using UnityEngine;
using UnityEngine.Localization;
using Zenject;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    public class HandCapturePanelGUIElement : BasePanelGUIElement
    {
        [SerializeField]
        private CanvasRegularDropDown _selectTimerDropDown;

        [SerializeField]
        private CanvasRegularDropDown _selectHandDropDown;

        [SerializeField]
        private Interactable _handCaptureButton;

        [SerializeField]
        private ExtendedFlatHeader _handCaptureHeader;

        [SerializeField]
        private ColorSelectorHandler _colorSelectorHandler;

        [Inject]
        private HandCapturePanelGUIMediator _handCaptureMediator;

        private HandCapturePanelGUIActions _handCapturePanelGUIActions;

        /// <summary>
        /// Seconds used for the countdown until the timer drop-down changes; 3 by default.
        /// </summary>
        private float _timerTime = 3f;

        private CoroutineHandler _coroutineHandler;

        private void OnEnable()
        {
            // The listener is added on each enable and removed in OnDisable, so repeated enabling
            // does not stack handlers.
            _handCaptureButton.OnClick.AddListener(HandCaptureButton_OnClickCaptureHandMesh);
            _handCaptureHeader.Initialize();
            _handCaptureHeader.UpdateHeader();
        }

        private void OnDisable()
        {
            _handCaptureButton.OnClick.RemoveListener(HandCaptureButton_OnClickCaptureHandMesh);
            if (Singleton2<HudNotification>.Instance)
            {
                Singleton2<HudNotification>.Instance.EnableHudText(false);
            }
            _coroutineHandler.Stop();
        }

        private void Start()
        {
            _coroutineHandler = new CoroutineHandler(this);
            _selectTimerDropDown.InitializeDropDown(SelectTimerDropDown_TimeChanged);
            _selectHandDropDown.InitializeDropDown(SelectHandDropDown_HandChanged);

            _colorSelectorHandler.ColorSelectionChanged += ColorSelectionHandler_ColorChanged;
        }

        private void ColorSelectionHandler_ColorChanged(Color selectedColor)
        {
            _handCapturePanelGUIActions.HandColorSelectionClickAction.Invoke(selectedColor);
        }

        public void Initialize(HandCapturePanelGUIController guiController, HandCapturePanelGUIActions guiActions)
        {
            _handCapturePanelGUIActions = guiActions;
        }

        private void SelectTimerDropDown_TimeChanged(DropDownItemContainer itemContainer, int index)
        {
            // The selected item's text is converted to an integer through StringUtil, with 3
            // passed in, the same value as the default length.
            _timerTime = StringUtil.GetIntFromString(itemContainer.Text, 3);
        }

        private void SelectHandDropDown_HandChanged(DropDownItemContainer itemContainer, int index)
        {
            LocalizedString localizedString = itemContainer.LocalizedString;
            Handedness handSide = GetHandSide(localizedString);
            _handCapturePanelGUIActions.SelectHandSide?.Invoke(handSide);
        }

        private void HandCaptureButton_OnClickCaptureHandMesh()
        {
            void OnChange(float curTime)
            {
                Singleton2<HudNotification>.Instance.EnableHudText(true);
                // Adding 1 before truncating keeps the display from reading 0 for a positive time:
                // 2.4 shows 3, and 0.3 shows 1.
                var countDownTime = (int)(curTime + 1f);
                Singleton2<HudNotification>.Instance.SetHudText(countDownTime.ToString());
            }

            // Both mediator checks return silently, so no countdown starts and no capture is
            // raised.
            if (_handCaptureMediator.IsHandsMaxCountReached())
            {
                return;
            }

            if (_handCaptureMediator.IsHandsNotFound())
            {
                return;
            }

            // The trailing true argument is passed on to RunTimer, and the completion callback
            // raises the capture action.
            _coroutineHandler.Start(MiscUtil.RunTimer(_timerTime, OnChange, 
                () =>
            {
                _handCapturePanelGUIActions.CaptureHandMeshUiButtonClick.Invoke();
            }, true));
        }

        /// <summary>
        /// Matches on the localization entry key rather than the displayed text, so the result does
        /// not depend on the active language.
        /// </summary>
        private Handedness GetHandSide(LocalizedString localizedString)
        {
            string key = LocalizationUtil.GetLocalizedStringEntryKey(localizedString);
            if (key.Equals("TXT_TOOLS_HANDCAPTURE_LEFTHAND"))
            {
                return Handedness.Left;
            }

            if (key.Equals("TXT_TOOLS_HANDCAPTURE_RIGHTHAND"))
            {
                return Handedness.Right;
            }

            if (key.Equals("TXT_TOOLS_HANDCAPTURE_BOTHHANDS"))
            {
                return Handedness.Both;
            }
            // An unrecognised key logs an error and falls back to Both, the same value as the
            // explicit both-hands key.
            Debug.LogError("Cant find correct side, returning default value");
            return Handedness.Both;
        }
    }
}
