/*
 * Implements the explosion panel. Initialize binds buttons, toggles, direction dropdowns and two
 * sliders to the ExplosionGUIActions callbacks, and UpdateUI pushes parameter state back into the
 * controls without triggering those callbacks. The factor slider exists twice: one copy is fixed
 * in the panel, and one can be detached and reparented to a world anchor. Buttons swap which copy
 * is active. Initialize must run before UpdateUI, because the size label needs the step table it
 * stores. On destroy, the detached copy is handed to the decommission callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.ARES.GlobalGUI.Slider;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using TMPro;
using Microsoft.MixedReality.Toolkit.UI;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion
{
    public class ExplosionGUIPanel : BaseExplosionGUIPanel
    {
        [SerializeField]
        private CalriNiaAction _resetButton;

        [SerializeField]
        private CalriNiaSlider _explosionSizeSlider;
        [SerializeField]
        private TextMeshProUGUI _explosionSizeValueLabel;

        [SerializeField]
        private CalriNiaAction _xToggle, _yToggle, _zToggle;

        [SerializeField]
        private CanvasRegularDropDown _xDirectionDropdown;

        [SerializeField]
        private CanvasRegularDropDown _yDirectionDropdown;

        [SerializeField]
        private CanvasRegularDropDown _zDirectionDropdown;

        [SerializeField]
        private CalriNiaAction _reattachButton;
        [SerializeField]
        private FactorSlider _factorSlider_attached;
        [SerializeField]
        private FactorSlider _factorSlider_detached;
        [SerializeField]
        private Transform _detachButton;

        /// <summary>
        /// Overwritten by Initialize with the anchor supplied by the controller.
        /// </summary>
        [SerializeField]
        private Transform _worldAnchor;
        /// <summary>
        /// The detached slider is snapped to this anchor when reattached, and detaching starts from
        /// the pose it has here.
        /// </summary>
        [SerializeField]
        private Transform _panelAnchor;

        private ExplosionGUIActions _actions;
        /// <summary>
        /// Lookup table for the size slider. The slider gets one step per entry, and UpdateUI maps
        /// the normalized value through this table for the label.
        /// </summary>
        private float[] _explosionSteps;

        private Func<GameObject, bool, CalriNia.VeldeLin.Core.GUI.ICalriNiaGUIElement> _guiDecommissioned;
        private EventHandler<ListItemInstantiatedEventArgs> _itemInstantiated;

        public override void Initialize(Transform worldAnchor, Func<GameObject, bool, CalriNia.VeldeLin.Core.GUI.ICalriNiaGUIElement> guiDecomissionedFunc, ExplosionGUIActions actions, float[] explosionSteps, int factorSteps, List<DropDownItemContainer> explosionDirectionOptions, EventHandler<ListItemInstantiatedEventArgs> itemInstantiatedAction)
        {
            _worldAnchor = worldAnchor;
            _guiDecommissioned = guiDecomissionedFunc;
            _actions = actions;
            _itemInstantiated = itemInstantiatedAction;

            _resetButton.SetAction(OnResetButton);

            // Each dropdown ignores the generic controls plus the other two dropdowns, but never
            // its own colliders. The detached factor slider is in none of these lists.
            List<Collider> genericGuiColliders = new List<Collider>();
            genericGuiColliders.AddRange(_resetButton.GetComponentsInChildren<Collider>(true));
            genericGuiColliders.AddRange(_explosionSizeSlider.GetComponentsInChildren<Collider>(true));
            genericGuiColliders.AddRange(_xToggle.GetComponentsInChildren<Collider>(true));
            genericGuiColliders.AddRange(_yToggle.GetComponentsInChildren<Collider>(true));
            genericGuiColliders.AddRange(_zToggle.GetComponentsInChildren<Collider>(true));
            genericGuiColliders.AddRange(_factorSlider_attached.GetComponentsInChildren<Collider>(true));
            genericGuiColliders.AddRange(_reattachButton.GetComponentsInChildren<Collider>(true));

            // Copies the generic list, so the three per-axis lists can grow independently.
            List<Collider> xGuiColliders = new List<Collider>(genericGuiColliders);
            xGuiColliders.AddRange(_yDirectionDropdown.GetComponentsInChildren<Collider>(true));
            xGuiColliders.AddRange(_zDirectionDropdown.GetComponentsInChildren<Collider>(true));

            List<Collider> yGuiColliders = new List<Collider>(genericGuiColliders);
            yGuiColliders.AddRange(_xDirectionDropdown.GetComponentsInChildren<Collider>(true));
            yGuiColliders.AddRange(_zDirectionDropdown.GetComponentsInChildren<Collider>(true));

            List<Collider> zGuiColliders = new List<Collider>(genericGuiColliders);
            zGuiColliders.AddRange(_xDirectionDropdown.GetComponentsInChildren<Collider>(true));
            zGuiColliders.AddRange(_yDirectionDropdown.GetComponentsInChildren<Collider>(true));


            _explosionSteps = explosionSteps;
            CalriNiaSliderParamters explosionSizeSliderParamters = new CalriNiaSliderParamters()
            {
                StepCount = explosionSteps.Length,
                OnBeginDrag = OnStartMoveSlider,
                OnEndDrag = OnEndMoveSlider,
                OnValueChanged = OnMaxSliderChanged,
            };
            _explosionSizeSlider.Initialize(explosionSizeSliderParamters);

            _xToggle.SetAction(OnXToggleChanged);
            _yToggle.SetAction(OnYToggleChanged);
            _zToggle.SetAction(OnZToggleChanged);

            // Item-instantiation events from all three dropdowns are forwarded to the one handler
            // supplied in Initialize.
            _xDirectionDropdown.ScrollableList_ItemInstantiated += OnItemInstantiated;
            _xDirectionDropdown.InitializeDropDownItems(explosionDirectionOptions, OnXDirectionChanged);
            _xDirectionDropdown.IgnoreCollidersDuringDropDown = xGuiColliders;

            _yDirectionDropdown.ScrollableList_ItemInstantiated += OnItemInstantiated;
            _yDirectionDropdown.InitializeDropDownItems(explosionDirectionOptions, OnYDirectionChanged);
            _yDirectionDropdown.IgnoreCollidersDuringDropDown = yGuiColliders;

            _zDirectionDropdown.ScrollableList_ItemInstantiated += OnItemInstantiated;
            _zDirectionDropdown.InitializeDropDownItems(explosionDirectionOptions, OnZDirectionChanged);
            _zDirectionDropdown.IgnoreCollidersDuringDropDown = zGuiColliders;

            // Both factor sliders share these parameters, so dragging either one reports through
            // OnFactorSliderChanged and the same begin/end interaction callbacks.
            CalriNiaSliderParamters factorSliderParamters = new CalriNiaSliderParamters()
            {
                StepCount = factorSteps,
                OnBeginDrag = OnStartMoveSlider,
                OnEndDrag = OnEndMoveSlider,
                OnValueChanged = OnFactorSliderChanged,
            };

            // The attached slider's button detaches. The detached slider's button and
            // _reattachButton both reattach.
            _factorSlider_attached.Initialize(factorSliderParamters, DetachFactorSlider);
            _factorSlider_detached.Initialize(factorSliderParamters, ReattachButton_Action);

            _reattachButton.SetAction(ReattachButton_Action);

            // The panel always starts in the attached layout, whatever state the prefab was saved
            // in.
            AttachFactorSlider();
        }

        private void OnItemInstantiated(object sender, ListItemInstantiatedEventArgs e)
        {
            _itemInstantiated?.Invoke(sender, e);
        }

        private void OnResetButton()
        {
            _actions.ResetExplosion?.Invoke();
        }

        private void OnEndMoveSlider(SliderEventData obj) => _actions.OnEndInteraction?.Invoke();
        private void OnStartMoveSlider(SliderEventData obj) => _actions.OnBeginInteraction?.Invoke();

        /// <summary>
        /// SetValueWithoutNotify keeps state pushed from outside from firing OnMaxSliderChanged,
        /// and so SetExplosionSize, again.
        /// </summary>
        public override void UpdateUI(ExplosionParamters paramters, bool canExplode)
        {
            _explosionSizeSlider.SetValueWithoutNotify(paramters.MultiplierSlider);
            // Format "G" drops trailing zeros, so a step value of 2 shows as "x 2" and 2.5 shows
            // as "x 2.5".
            _explosionSizeValueLabel.text = "x " + paramters.MultiplierSlider.NormalizedToStepValue(_explosionSteps).ToString("G");
            _explosionSizeSlider.SetInteractable(canExplode);

            _xToggle.SetToggledState(paramters.X);
            _yToggle.SetToggledState(paramters.Y);
            _zToggle.SetToggledState(paramters.Z);

            _xDirectionDropdown.UpdateTitleContent((byte)paramters.XDirection);
            _yDirectionDropdown.UpdateTitleContent((byte)paramters.YDirection);
            _zDirectionDropdown.UpdateTitleContent((byte)paramters.ZDirection);

            // Both copies are updated even while one is hidden, so the copy swapped in already
            // shows current values.
            _factorSlider_attached.UpdateGUI(paramters, canExplode);
            _factorSlider_detached.UpdateGUI(paramters, canExplode);
        }

        private void ReattachButton_Action()
        {
            AttachFactorSlider();
        }

        /// <summary>
        /// With worldPositionStays true, SetParent keeps the world pose. The zeroed local position
        /// and rotation then snap the slider onto _panelAnchor.
        /// </summary>
        private void AttachFactorSlider()
        {
            Transform sliderTransform = _factorSlider_detached.transform;
            sliderTransform.SetParent(_panelAnchor, true);
            sliderTransform.localPosition = Vector3.zero;
            sliderTransform.localRotation = Quaternion.identity;

            _factorSlider_detached.gameObject.SetActive(false);
            _reattachButton.gameObject.SetActive(false);
            _factorSlider_attached.gameObject.SetActive(true);
        }

        /// <summary>
        /// Local pose is zeroed while the slider is still under its current parent, normally
        /// _panelAnchor. SetParent with worldPositionStays true then keeps that pose, so the slider
        /// appears where it was anchored but follows _worldAnchor.
        /// </summary>
        private void DetachFactorSlider()
        {
            _factorSlider_attached.gameObject.SetActive(false);
            _reattachButton.gameObject.SetActive(true);

            Transform detachedSliderTransform = _factorSlider_detached.transform;
            detachedSliderTransform.localPosition = Vector3.zero;
            detachedSliderTransform.localRotation = Quaternion.identity;
            detachedSliderTransform.SetParent(_worldAnchor, true);
            _factorSlider_detached.gameObject.SetActive(true);
        }

        private void OnXToggleChanged() => _actions.ToggleX?.Invoke();
        private void OnYToggleChanged() => _actions.ToggleY?.Invoke();
        private void OnZToggleChanged() => _actions.ToggleZ?.Invoke();

        private void OnXDirectionChanged(int index) => _actions.SetXDirection?.Invoke(index);
        private void OnYDirectionChanged(int index) => _actions.SetYDirection?.Invoke(index);
        private void OnZDirectionChanged(int index) => _actions.SetZDirection?.Invoke(index);

        /// <summary>
        /// Invoked without a null check, so SetExplosionSize must be assigned.
        /// </summary>
        private void OnMaxSliderChanged(float multiplier)
        {
            _actions.SetExplosionSize(multiplier);
        }

        /// <summary>
        /// Called by both factor sliders; SetFactor must be assigned.
        /// </summary>
        private void OnFactorSliderChanged(float factor)
        {
            _actions.SetFactor(factor);
        }

        /// <summary>
        /// The detached slider may be parented under _worldAnchor outside this panel. It is passed
        /// to the decommission callback so it is torn down with the panel.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            _guiDecommissioned(_factorSlider_detached.gameObject, true);
        }
    }
}
