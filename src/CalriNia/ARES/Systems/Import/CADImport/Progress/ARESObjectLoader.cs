/*
 * Drives one placeholder for an object being imported: a loading cube that shows progress, a
 * bounding box handler and a settings toolbar. Initialize applies scale and position, withholds
 * manipulation rights, subscribes the destroy callback and sets up the three parts, keeping the
 * toolbar hidden. The properties forward progress, localization and privilege to those parts.
 * FinalizeProgress switches the cube to its finished look and shows the apply tools, and
 * destruction reports the loader's id once to the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    public class ARESObjectLoader : CalriNiaGUIElement
    {
        [SerializeField]
        private LoadingCube _loadingCube = null;
        [SerializeField]
        private LoadingCubeToolBar _toolBar = null;
        [SerializeField]
        private BoundingboxHandler _boundingboxHandler = null;

        private int _id;
        private float _currentScale = 0;
        private bool _showCubeOutline;
        [Range(0, 1)]
        private float _currentProgress;
        private LocalizedString _localizedString;

        /// <summary>
        /// The setter goes through SetPrivilege, granting or withdrawing manipulation rights on the
        /// bounding box handler and the toolbar.
        /// </summary>
        public bool ShowCubeOutline
        {
            get => _showCubeOutline;
            set => SetPrivilege(value);
        }

        public float CurrentProgress
        {
            get => _currentProgress;
            set => SetProgress(value);
        }
        
        public LocalizedString LocaID
        {
            get => _localizedString;
            set => SetLocaID(value);
        }
        
        private void SetLocaID(LocalizedString id)
        {
            _localizedString = id;
            _loadingCube.LocaID = id;
        }

        /// <summary>
        /// The loaders dictionary is read only for placement, choosing between facing the camera
        /// and lining up beside another loader.
        /// </summary>
        public void Initialize(ARESObjectLoaderArguments arguments, Dictionary<int, ARESObjectLoader> loaders)
        {
            _id = arguments.ID;
            SetScale(arguments.Scale);
            SetPosition(arguments.Distance, loaders, _id);
            ShowCubeOutline = false;
            // Fires from DestroyLoader or OnDestroy with this loader's id.
            OnLoaderDestroyed += arguments.OnCubeDestroyed;

            InitializeLoadingCube();
            InitializeBoundingBoxHandler();
            InitializeToolBar(arguments.ToolbarArguments);
        }

        public void InitializeLoadingCube()
        {
            _loadingCube.CurrentProgress = 0;
            _loadingCube.ID = _id;
        }

        public void InitializeBoundingBoxHandler()
        {
            _boundingboxHandler.HasManipulationPrivilege = false;
        }

        public void InitializeToolBar(BoundingBoxLoadingCubeToolbarArguments args)
        {
            _toolBar.InitApplySettingsToolsActions(args.Confirm, args.Delete, args.PreviewScale, args.ApplyMirrorAxis);
            _toolBar.InitScaleSettingsToggle(args.ScaleIds, args.ApplyScale, args.IsLocalized, args.ScaleSelectedIndex);
            _toolBar.InitUpVectorSettingsToggle(args.UpVectorIds, args.ApplyUpVector, args.IsLocalized, args.UpVectorSelectedIndex);
            _toolBar.InitImportUnitSettingsToggle(args.ImportUnitIds, args.ApplyImportUnit, args.IsLocalized, args.ImportUnitSelectedIndex);
            _toolBar.InitObjectPosition(args.ObjectPositionIds, args.ApplyObjectPosition, args.IsLocalized, args.ObjectPositionIndex);
            _toolBar.SetMirrorAction(args.ApplyMirrorAxis);
            // The toolbar stays hidden after its callbacks are wired; FinalizeProgress later shows
            // its apply tools.
            _toolBar.gameObject.SetActive(false);
        }

        public void DestroyLoader()
        {
            // Listeners are cleared after this call, so the OnDestroy triggered by Destroy does
            // not raise the event again.
            OnLoaderDestroyed?.Invoke(_id);
            OnLoaderDestroyed = null;
            Destroy(gameObject);
        }

        public void HideLoadingCube(bool value)
        {
            _loadingCube.Hide(value);
            _toolBar.Hide(value);
            _boundingboxHandler.Hide(value);    
        }

        public void FinalizeProgress()
        {
            _loadingCube.FinalizeProgress();
            _toolBar.ProgressFinalised = true;
            _toolBar.ShowApplySettingsTools(true);
        }

        public void ConfirmImport()
        {
            DestroyLoader();
        }

        private void SetScale(float scale)
        {
            // _currentScale starts at 0, so a requested scale of 0 leaves localScale untouched.
            if (Mathf.Approximately(_currentScale, scale)) return;
            _currentScale = scale;
            transform.localScale = scale * Vector3.one;
        }

        private void SetPosition(float distance, Dictionary<int, ARESObjectLoader> loaders, int id)
        {
            // A single entry leaves no other loader to line up with, so this one is placed in
            // front of the camera.
            if (loaders.Count == 1)
            {
                SetPositionFaceToCamera(distance);
            }
            else
            {
                // Anchors to the loader with the highest id other than this one. Example: with ids
                // 1, 2 and 5 and this loader being 5, it sits 0.35 units right of loader 2 with
                // the same rotation. With an empty dictionary Max throws
                // InvalidOperationException.
                var maxId = loaders.Where(j => j.Key != id).Select(i => i.Key).Max();
                var pos = loaders[maxId].gameObject.transform;
                transform.position = pos.position + pos.right * 0.35f;
                transform.rotation = pos.rotation;
            }
        }

        private void SetPositionFaceToCamera(float distance)
        {
            var head = CameraCache.Main.transform;
            // Example: a distance of 1 places the loader one unit along the camera's forward
            // direction.
            var spawn = head.position + head.forward * distance;
            var dir = spawn - head.position;
            var up = head.up;

            var rotation = Quaternion.LookRotation(dir, up);

            transform.position = spawn;
            // Zeroing the x and z parts leaves a turn about the vertical axis only, so a tilted
            // head does not tilt the loader.
            transform.rotation = new Quaternion(0, rotation.y, 0, rotation.w);
        }

        private void SetPrivilege(bool value)
        {
            _showCubeOutline = value;
            _boundingboxHandler.HasManipulationPrivilege = value;
            _toolBar.HasPriviledge = value;
        }

        private void SetProgress(float progress)
        {
            _currentProgress = progress;
            _loadingCube.CurrentProgress = progress;
        }

        /// <summary>
        /// Covers destruction by other means; after DestroyLoader the listeners are already
        /// cleared, so the id is reported only once.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            OnLoaderDestroyed?.Invoke(_id);
        }

        /// <summary>
        /// Private, so Initialize is the only place that subscribes to it.
        /// </summary>
        private event Action<int> OnLoaderDestroyed;
    }
}
