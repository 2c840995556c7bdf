/*
 * Binds the annotation panel's hand dropdown to the annotation system. Picking an entry sends left
 * or right handedness to the mediator, and the dropdown title starts from the hand the manager
 * already holds. Initialize must run after injection. It also subscribes to the mediator's
 * tools-UI-enabled event, whose handler copies the view model's last tools-UI mode back into the
 * manager, and OnDestroy removes that subscription.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Zenject;


namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class AnnotationPanel : MonoBehaviour
    {
        public List<DropDownItemContainer> HandTypeDropdownContainers = new List<DropDownItemContainer>();

        public AresScrollableList ScrollableList;
        public CanvasRegularDropDown RegularDropDown;
        public CanvasRegularDropDown HandTypeDropdown;

        [Inject] private AnnotationMediator _annotationMediator;
        [Inject] private AnnotationManager _annotationManager;

        /// <summary>
        /// Index 0 maps to the left hand and 1 to the right, in both SetHandTypeDropdownIndex and
        /// UpdateHandTypeDropdownIndex.
        /// </summary>
        private const int LEFT_HAND_DROPDOWN_INDEX = 0;
        private const int RIGHT_HAND_DROPDOWN_INDEX = 1;

        public void Initialize()
        {
            // Hand Type DropDown
            HandTypeDropdown.InitializeDropDownItems(HandTypeDropdownContainers, SetHandTypeDropdownIndex, LEFT_HAND_DROPDOWN_INDEX);

            // The dropdown is built with the left entry as its starting index, so the title is
            // then set to the hand the manager currently holds.
            Handedness startHandedness = _annotationManager.CurrentAnnotationHandType;
            UpdateHandTypeDropdownIndex(startHandedness);

            _annotationMediator.ToolsUiAnnotationEnabled += AnnotationMediator_ToolsUiAnnotationEnabled;
        }

        private void OnDestroy()
        {
            _annotationMediator.ToolsUiAnnotationEnabled -= AnnotationMediator_ToolsUiAnnotationEnabled;
        }

        /// <summary>
        /// Restores the mode last chosen through the view model's buttons into the manager.
        /// </summary>
        private void AnnotationMediator_ToolsUiAnnotationEnabled()
        {
            _annotationManager.CurrentAnnotationMode = _annotationMediator.AnnotationViewModel.ToolsUiAnnotationMode;
        }

        /// <summary>
        /// Indexes other than 0 and 1 fall through the switch and change nothing.
        /// </summary>
        private void SetHandTypeDropdownIndex(int value)
        {
            switch (value)
            {
                case LEFT_HAND_DROPDOWN_INDEX:
                    _annotationMediator.SetAnnotationHandType(Handedness.Left);
                    break;

                case RIGHT_HAND_DROPDOWN_INDEX:
                    _annotationMediator.SetAnnotationHandType(Handedness.Right);
                    break;
            }
        }

        private void UpdateHandTypeDropdownIndex(Handedness handedness)
        {
            int index;
            switch (handedness)
            {
                case Handedness.Left:
                    index = LEFT_HAND_DROPDOWN_INDEX;
                    break;

                case Handedness.Right:
                    index = RIGHT_HAND_DROPDOWN_INDEX;
                    break;

                // Any other handedness, such as None or Both, shows the right-hand entry.
                default:
                    index = RIGHT_HAND_DROPDOWN_INDEX;
                    break;
            }

            HandTypeDropdown.UpdateTitleContent(index);
        }
    }
}
