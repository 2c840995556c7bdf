/*
 * Holds the post-import toolbar: confirm, delete and preview actions, four setting toggles and
 * three mirror buttons. Callers wire handlers through the Init methods, then set HasPriviledge and
 * ProgressFinalised in either order. Each setter rechecks both flags and activates the GameObject
 * once both are true. Hide and ShowApplySettingsTools switch the whole toolbar or its
 * apply-settings group directly, without looking at those flags.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.Toggles;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Interactable = Microsoft.MixedReality.Toolkit.UI.Interactable;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    /// <summary>
    /// Post-load toolbar. The privilege and finalize flags can only activate it; clearing either
    /// flag does not hide it.
    /// </summary>
    public class LoadingCubeToolBar : CalriNiaGUIElement
    {
        /// <summary>
        /// Group toggled by ShowApplySettingsTools. Activating it has no visible effect while the
        /// toolbar object itself is inactive, because Unity does not render children of an inactive
        /// object.
        /// </summary>
        [SerializeField]
        private GameObject ApplySettingsTools;

        [SerializeField]
        private CalriNiaAction _confirmImport;

        [SerializeField]
        private CalriNiaAction _deleteObject;

        [SerializeField]
        private CalriNiaAction _previewScale;

        [SerializeField]
        private CircularToggle _setImportUnitToggle;

        [SerializeField]
        private CircularToggle _setScaleToggle;

        [SerializeField]
        private CircularToggle _setUpVectorToggle;

        [SerializeField]
        private CircularToggle _setObjectPosition;

        /// <summary>
        /// Each flip button reports its fixed MirrorAxis to the handler given in
        /// InitApplySettingsToolsActions.
        /// </summary>
        [SerializeField]
        private Interactable _flip_Top_Bottom;

        [SerializeField]
        private Interactable _flip_Left_Right;
        
        [SerializeField]
        private Interactable _flip_Front_Back;
        
        private const string _TEMP_ROOT_NAME = "RootTemp";

        /// <summary>
        /// Both flags start false, so ShowToolBar does nothing until each setter has been called
        /// with true at least once.
        /// </summary>
        private bool _hasPriviledge;
        private bool _progressFinalised;
        public bool HasPriviledge
        {
            get => _hasPriviledge;
            // Setting false does not hide an already visible toolbar.
            set
            {
                _hasPriviledge = value;
                ShowToolBar();
            }
        }

        public bool ProgressFinalised
        {
            get => _progressFinalised;
            set
            {
                _progressFinalised = value;
                ShowToolBar();
            }
        }

        /// <summary>
        /// Listeners are added and never removed, so a second call makes each flip button fire
        /// twice. A null mirror handler only fails when a button is clicked.
        /// </summary>
        public void InitApplySettingsToolsActions(Action confirmImport, Action deleteObject, Action previewScale, EventHandler<MirrorAxis> applyMirroAxis)
        {
            _confirmImport.SetAction(confirmImport);
            _deleteObject.SetAction(deleteObject);
            _previewScale.SetAction(previewScale);
            // The lambdas pass this toolbar as the sender, so the handler receives the toolbar,
            // not the clicked button.
            _flip_Top_Bottom.OnClick.AddListener(() => { applyMirroAxis(this, MirrorAxis.TopBottom); });
            _flip_Left_Right.OnClick.AddListener(() => { applyMirroAxis(this, MirrorAxis.LeftRight); });
            _flip_Front_Back.OnClick.AddListener(() => { applyMirroAxis(this, MirrorAxis.FrontBack); });
        }

        /// <summary>
        /// The four public toggle initializers differ only in which CircularToggle they pass to the
        /// shared Init.
        /// </summary>
        public void InitScaleSettingsToggle(IEnumerable<string> locaIds, EventHandler<int> callback, bool localize, int selectedValue)
        {
            Init(_setScaleToggle, locaIds, callback, localize, selectedValue);
        }

        public void InitUpVectorSettingsToggle(IEnumerable<string> locaIds, EventHandler<int> callback, bool localize, int selectedValue)
        {
            Init(_setUpVectorToggle, locaIds, callback, localize, selectedValue);
        }

        public void InitImportUnitSettingsToggle(IEnumerable<string> locaIds, EventHandler<int> callback, bool localize, int selectedValue)
        {
            Init(_setImportUnitToggle, locaIds, callback, localize, selectedValue);
        }

        public void InitObjectPosition(IEnumerable<string> locaIds, EventHandler<int> callback, bool localize, int selectedValue)
        {
            Init(_setObjectPosition, locaIds, callback, localize, selectedValue);
        }

        /// <summary>
        /// The selected value is applied after the ids and callback are in place. The index is
        /// passed through as given, with no range check here.
        /// </summary>
        private void Init(CircularToggle toggle, IEnumerable<string> locaIds, EventHandler<int> callback, bool localize, int selectedValue)
        {
            toggle.IntializeWithoutLoca(locaIds, callback);
            toggle.SelectedValue = selectedValue;
        }

        /// <summary>
        /// true activates the toolbar even without privilege or finalized progress.
        /// </summary>
        public void Hide(bool value)
        {
            gameObject.SetActive(value);
        }
        
        public void ShowApplySettingsTools(bool value)
        {
            ApplySettingsTools.SetActive(value);
        }

        /// <summary>
        /// Only ever activates the toolbar; hiding goes through Hide.
        /// </summary>
        private void ShowToolBar()
        {
            // Both flags must hold. For example, privilege true with progress not finalised leaves
            // the toolbar as it is, and a later ProgressFinalised = true activates it.
            if (_hasPriviledge && _progressFinalised)
            {
                gameObject.SetActive(true);
            }
        }

        public void SetMirrorAction(EventHandler<MirrorAxis> argsApplyMirrorAxis)
        {
        }
    }
}
