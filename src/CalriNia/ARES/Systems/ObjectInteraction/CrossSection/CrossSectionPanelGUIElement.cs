/*
 * Panel view for cross-section settings. On Start it wires the box and plane alignment dropdowns
 * and the clipping-side buttons to the injected widget mediator, and shows the mediator's current
 * alignments as dropdown titles. Dropdown picks are mapped from item index to alignment enum and
 * sent back to the mediator. Every frame it asks the mediator to refresh the clipping button text.
 * The HMD GUI controller instantiates it, hands it its parent, and uses Initialize's return value
 * as the GUI element.
 */
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UtilityBox.MixedReality;
using Zenject;
using System.Collections.Generic;
using CalriNia.ARES.Input;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public class CrossSectionPanelGUIElement : CalriNiaGUIElement
    {
        [SerializeField] private CanvasRegularDropDown _boxCrossSectionDropDown;
        [SerializeField] private CanvasRegularDropDown _planeCrossSectionDropDown;
        [SerializeField] private Transform _widgetSpawnAnchor;
        [SerializeField] private Interactable[] _widgetGroupClippingButtons;

        /// <summary>
        /// Filled by Zenject; Start dereferences both fields, so injection has to happen before
        /// Start runs.
        /// </summary>
        [Inject] private CrossSectionWidgetMediator _crossSectionWidgetMediator;
        [Inject] private CrossSectionPanelMediator _crossSectionPanelMediator;

        private void Start()
        {
            _boxCrossSectionDropDown.InitializeDropDown(BoxWidgetDropDown_AlignmentChanged);
            _planeCrossSectionDropDown.InitializeDropDown(PlaneWidgetDropDown_AlignmentChanged);
            // The alignment enum's integer value doubles as the dropdown item index.
            UpdateBoxWidgetDropdownGui((int)_crossSectionWidgetMediator.BoxWidgetGroupAlignmentType);
            UpdatePlaneWidgetDropdownGui((int)_crossSectionWidgetMediator.PlaneWidgetGroupAlignmentType);
            // Every button gets the same handler; the handler tells groups apart by the
            // ClippingSideButton on the clicked object.
            _widgetGroupClippingButtons.AddOnClickAction(Interactable_WidgetGroupClippingChanged);
        }

        private void Update()
        {
            _crossSectionWidgetMediator.UpdateClippingButtonText();
        }

        private void Interactable_WidgetGroupClippingChanged(Interactable interactableBtn)
        {
            // Every button in _widgetGroupClippingButtons needs a ClippingSideButton component,
            // otherwise this line throws.
            var crossSectionGroup = interactableBtn.GetComponent<ClippingSideButton>().CrossSectionGroup;
            _crossSectionWidgetMediator.ToggleWidgetGroupClipFlag(crossSectionGroup);
        }

        /// <summary>
        /// An index equal to a BoxAlingmentType value selects that member; any unmatched index
        /// falls back to FreeMode, so the mediator is always called.
        /// </summary>
        private void BoxWidgetDropDown_AlignmentChanged(DropDownItemContainer itemContainer, int buttonIndex)
        {
            var boxAlignmentType = BoxAlingmentType.FreeMode;
            switch (buttonIndex)
            {
                case (int)BoxAlingmentType.FreeMode:
                    boxAlignmentType = BoxAlingmentType.FreeMode;
                    break;
                case (int)BoxAlingmentType.AlignToWorldspace:
                    boxAlignmentType = BoxAlingmentType.AlignToWorldspace;
                    break;
                case (int)BoxAlingmentType.AlignToModel:
                    boxAlignmentType = BoxAlingmentType.AlignToModel;
                    break;
            }

            _crossSectionWidgetMediator.UpdateBoxWidgetGroupAlignment(boxAlignmentType);
        }

        /// <summary>
        /// Takes the dropdown item index, which is the alignment enum's integer value, as in Start.
        /// </summary>
        public void UpdateBoxWidgetDropdownGui(int boxAlignmentType)
        {
            _boxCrossSectionDropDown.UpdateTitleContent(boxAlignmentType);
        }

        public void UpdatePlaneWidgetDropdownGui(int planeAlignmentType)
        {
            _planeCrossSectionDropDown.UpdateTitleContent(planeAlignmentType);
        }

        /// <summary>
        /// As for the box dropdown: indices match PlaneAlingmentType values, and an unmatched index
        /// falls back to FreeMode before the mediator is updated.
        /// </summary>
        private void PlaneWidgetDropDown_AlignmentChanged(DropDownItemContainer itemContainer, int buttonIndex)
        {
            var planeAlignmentType = PlaneAlingmentType.FreeMode;
            switch (buttonIndex)
            {
                case (int)PlaneAlingmentType.FreeMode:
                    planeAlignmentType = PlaneAlingmentType.FreeMode;
                    break;
                case (int)PlaneAlingmentType.XY:
                    planeAlignmentType = PlaneAlingmentType.XY;
                    break;
                case (int)PlaneAlingmentType.XZ:
                    planeAlignmentType = PlaneAlingmentType.XZ;
                    break;
                case (int)PlaneAlingmentType.YZ:
                    planeAlignmentType = PlaneAlingmentType.YZ;
                    break;
               
            }

            _crossSectionWidgetMediator.UpdatePlaneWidgetGroupAlignment(planeAlignmentType);
        }

        /// <summary>
        /// Both arguments are ignored; the method returns this element for the GUI controller to
        /// register.
        /// </summary>
        public CalriNiaGUIElement Initialize(Dictionary<CrossSectionType, CrossSectionToolNetworkContainer> containers, CrossSectionPanelGUIActions crossSectionPanelGUIActions)
        {

            return this;
        }

        public Transform GetWidgetSpawnAnchor()
        {
            return _widgetSpawnAnchor;
        }
    }
}
