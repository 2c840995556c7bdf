/*
 * Creates the quick access menu as a child of a hand constraint transform and wires its button
 * events to the delegates in a QuickAccessMenuActions object. It also forwards outside state and
 * mode updates into the live menu. PassHandConstraintTransform should run before InitializeGUI so
 * the prefab instance gets that parent. _quickAccessMenu is set only between a successful
 * InitializeGUI and DestroyGui, and most update methods do nothing while it is unset.
 */
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.VeldeLin.Core.GUI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.QuickAccess
{
    public class QuickAccessMenuController : BaseUiController, IQuickAccessMenuController
    {
        private ARESQuickAccessMenuGUIProfile _guiProfile;
        private QuickAccessMenuActions _actions;
        private QuickAccessMenu _quickAccessMenu;
        /// <summary>
        /// Stays null until PassHandConstraintTransform is called, so call order decides the menu's
        /// parent.
        /// </summary>
        private Transform _handConstraintTransform;
        private GameObject _menuObject;

        /// <summary>
        /// The actions object goes to the base class and is also kept here, since
        /// RegisterHandMenuEvents reads its delegate fields.
        /// </summary>
        public QuickAccessMenuController(ARESQuickAccessMenuGUIProfile gUIProfile, QuickAccessMenuActions actions)
                : base(actions)
        {
            _guiProfile = gUIProfile;
            _actions = actions;
        }

        public QuickAccessMenu GetMenuObject()
        {
            return _quickAccessMenu;
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // A repeated call while a menu exists returns null without instantiating again, so
            // only one menu exists at a time.
            if (_quickAccessMenu != null)
            {
                return null;
            }

            _menuObject = UnityEngine.Object.Instantiate(_guiProfile.QuickAccessMenuPrefab, _handConstraintTransform);

            // Lifts the menu 0.05 units along the parent's local Y axis so it sits just above the
            // hand constraint.
            float distance = 0.05f;
            _menuObject.transform.localPosition = new Vector3(0, distance, 0);

            _quickAccessMenu = _menuObject.GetComponent<QuickAccessMenu>();
            if (_quickAccessMenu == null)
            {
                return null;
            }

            // The menu is initialized and wired first, and only then handed to the base
            // InitializeGUI overload, which produces the returned element.
            _quickAccessMenu.Initialize();
            RegisterHandMenuEvents();

            // Don't use UIControlsService because it parents the hand menu to the main camera.
            return InitializeGUI(_menuObject);
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (_quickAccessMenu == null)
            {
                return null;
            }

            DeregisterHandMenuEvents();

            GameObject quickAccessMenuObject = _quickAccessMenu.gameObject;
            // Clearing the field before the base destroy call makes later update calls and a
            // repeated DestroyGui return early, and lets InitializeGUI build a fresh menu.
            _quickAccessMenu = null;
            return base.DestroyGui(quickAccessMenuObject, true);
        }

        /// <summary>
        /// Each += stores the delegate the actions field holds at this moment; a field that is
        /// still null adds nothing.
        /// </summary>
        private void RegisterHandMenuEvents()
        {
            _quickAccessMenu.StartRealignSpaceManually += _actions.StartRealignSpaceManually;
            _quickAccessMenu.StartLoadSpace += _actions.StartLoadSpace;
            _quickAccessMenu.StartUndo += _actions.Undo;
            _quickAccessMenu.StartLoadObject += _actions.StartLoadObject;
            _quickAccessMenu.StartRealignSpaceByQR += _actions.StartRealignSpaceByQR;
            _quickAccessMenu.StartGrab += _actions.StartGrab;
            _quickAccessMenu.StartBoundingBox += _actions.StartBoundingBox;
            _quickAccessMenu.StartMove += _actions.StartMove;
            _quickAccessMenu.StartRotate += _actions.StartRotate;
            _quickAccessMenu.StartScale += _actions.StartScale;
            _quickAccessMenu.StartTapToPlace += _actions.StartTapToPlace;
            _quickAccessMenu.StartDeselectAll += _actions.StartDeSelectAll;
            _quickAccessMenu.StartReplace += _actions.StartReplace;
            _quickAccessMenu.StartSelectRoot += _actions.StartSelectRoot;
            _quickAccessMenu.StartAdd += _actions.StartAdd;
            _quickAccessMenu.StartRemove += _actions.StartRemove;
            _quickAccessMenu.StartInvert += _actions.StartInvert;
            _quickAccessMenu.StartIntersect += _actions.StartIntersect;
            _quickAccessMenu.StartSelectAll += _actions.StartSelectAll;
            _quickAccessMenu.SetUndoButtonState += _actions.SetUndoButtonState;
            _quickAccessMenu.EnableDisableViewDistance += _actions.EnableDisableViewDistance;
            _quickAccessMenu.ScaleUpViewDistance += _actions.ScaleUpViewDistance;
            _quickAccessMenu.ScaleDownViewDistance += _actions.ScaleDownViewDistance;
        }

        /// <summary>
        /// -= removes the delegate currently in the actions field, so the field must still hold its
        /// registration value for the handler to come off.
        /// </summary>
        private void DeregisterHandMenuEvents()
        {
            _quickAccessMenu.StartLoadSpace -= _actions.StartLoadSpace;
            _quickAccessMenu.StartUndo -= _actions.Undo;
            _quickAccessMenu.StartGrab -= _actions.StartGrab;
            _quickAccessMenu.StartBoundingBox -= _actions.StartBoundingBox;
            _quickAccessMenu.StartMove -= _actions.StartMove;
            _quickAccessMenu.StartRotate -= _actions.StartRotate;
            _quickAccessMenu.StartScale -= _actions.StartScale;
            _quickAccessMenu.StartTapToPlace -= _actions.StartTapToPlace;
            _quickAccessMenu.StartDeselectAll -= _actions.StartDeSelectAll;
            _quickAccessMenu.StartReplace -= _actions.StartReplace;
            _quickAccessMenu.StartSelectRoot -= _actions.StartSelectRoot;
            _quickAccessMenu.StartAdd -= _actions.StartAdd;
            _quickAccessMenu.StartRemove -= _actions.StartRemove;
            _quickAccessMenu.StartInvert -= _actions.StartInvert;
            _quickAccessMenu.StartIntersect -= _actions.StartIntersect;
            _quickAccessMenu.EnableDisableViewDistance -= _actions.EnableDisableViewDistance;
            _quickAccessMenu.ScaleUpViewDistance -= _actions.ScaleUpViewDistance;
            _quickAccessMenu.ScaleDownViewDistance -= _actions.ScaleDownViewDistance;
        }

        /// <summary>
        /// With no menu the state is dropped, not queued for a later menu.
        /// </summary>
        public void UpdateState(ObjectInteractionState newState)
        {
            if (_quickAccessMenu != null)
                _quickAccessMenu.UpdateState(newState);
        }

        public void PassHandConstraintTransform(Transform handConstraintTransform)
        {
            _handConstraintTransform = handConstraintTransform;
        }

        public void FeedbackToSetUndoButtonState(bool value)
        {
            // Writes straight to the menu, so a menu must exist when this is called.
            _quickAccessMenu.FeedbackToSetUndoButtonState = value;
        }

        public void SetViewDistanceButtonsOn(bool isScaleUpEnabled, bool isScaleDownEnabled)
        {
            // Unity's implicit bool test is also false for a menu whose GameObject was destroyed.
            if (_quickAccessMenu)
                _quickAccessMenu.EnableDisableViewDistanceButtons(isScaleUpEnabled, isScaleDownEnabled);
        }

        public void UpdateActiveSelectionModes(List<string> activeSelectionModes)
        {
            if (_quickAccessMenu)
                _quickAccessMenu.UpdateActiveSelectionModes(activeSelectionModes);
        }

        public void UpdateActiveManipulationModes(List<string> activeManipulationModes)
        {
            if (_quickAccessMenu)
                _quickAccessMenu.UpdateActiveManipulationModes(activeManipulationModes);
        }

        public void UpdateActiveGeneralModes(List<string> activeGeneralModes)
        {
            if (_quickAccessMenu)
                _quickAccessMenu.UpdateActiveGeneralModes(activeGeneralModes);
        }

        public void UpdateViewDistanceMode(bool isActive)
        {
            if (_quickAccessMenu)
                _quickAccessMenu.UpdateViewDistanceMode(isActive);
        }
    }
}
