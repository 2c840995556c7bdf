/*
 * Drives one on-screen progress loader per CAD import, keyed by import id in a dictionary that
 * each loader also receives. InitializeProgress builds loader arguments from the import settings,
 * instantiates the profile's loader prefab under AppWorldTransform, registers it with the GUI and
 * initializes it. Toolbar callbacks capture the import id and forward user choices to the matching
 * ImportProgressGUIActions delegates. Progress values, cube position and cube visibility are
 * written directly onto the loader. When a loader reports its cube destroyed, OnCubeDestroyed
 * removes it and raises FinishedLoader.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    public class ImportProgressController : BaseUiController, IImportProgressGUIController
    {
        public Dictionary<int, ARESObjectLoader> Loaders { get { return _loaders; } set { value = _loaders; } }
        /// <summary>
        /// The same instance is handed to every loader's Initialize, so loaders see entries this
        /// controller adds and removes.
        /// </summary>
        private readonly Dictionary<int, ARESObjectLoader> _loaders = new Dictionary<int, ARESObjectLoader>();
        
        private readonly ImportProgressGUIActions _actions;

        
        private readonly ImportProgressGUIProfile _profile;
        
        public ImportProgressController(ImportProgressGUIProfile profile, CalriNiaGUIActions guiActions) : base(guiActions)
        {
            // The explicit cast throws InvalidCastException unless guiActions is an
            // ImportProgressGUIActions.
            _actions = (ImportProgressGUIActions)guiActions;
            _profile = profile;
        }

        public void FinalizeProgress(int id)
        {
            _loaders[id].FinalizeProgress();
            // With the outline hidden, the import is confirmed as soon as progress finishes;
            // otherwise confirmation waits for the toolbar's confirm callback.
            if (!_loaders[id].ShowCubeOutline)
                ConfirmImport(id);
        }

        public void InitializeProgress(ImportSettingProps props)
        {
            ARESObjectLoaderArguments loaderArgs = CreateLoaderArguments(props);
            
            // Assigning by index rather than Add means a repeated ImportId replaces the stored
            // entry instead of throwing.
            _loaders[loaderArgs.ID] = Object.Instantiate(_profile.Loader, AppWorldTransform);
            InitializeGUI(_loaders[loaderArgs.ID].gameObject);
            _loaders[loaderArgs.ID].Initialize(loaderArgs, _loaders);
        }

        public void DestroyLoader(int id)
        {
            // An unknown id is ignored here, unlike the indexer-based methods, which throw
            // KeyNotFoundException.
            if (!_loaders.TryGetValue(id, out var loader))
                return;
            
            // Unity's overloaded equality treats a destroyed object as null, so this also skips
            // loaders whose GameObject is already gone.
            if(loader != null)
                loader.DestroyLoader();
        }

        private ARESObjectLoaderArguments CreateLoaderArguments(ImportSettingProps props)
        {
            BoundingBoxLoadingCubeToolbarArguments toolbarArgs = CreateToolBarArguments(props);
            
            // Scale and distance come from the shared profile, so every import gets the same cube
            // size and placement.
            return new ARESObjectLoaderArguments(
                id: props.ImportId,
                scale: _profile.CubeScale,
                distance: _profile.Distance,
                onCubeDestroyed: OnCubeDestroyed,
                toolbarArguments: toolbarArgs);
        }


        private BoundingBoxLoadingCubeToolbarArguments CreateToolBarArguments(ImportSettingProps props)
        {
            // Copying the id into a local makes every lambda below capture this import's id rather
            // than the props object.
            var id = props.ImportId;
            Action confirm = () => ConfirmImport(id);
            Action cancel = () => CancelImporting(id);
            Action delete = () => DeleteImport(id);
            Action preview = () => _actions.PreviewScale.Invoke(id);
            
            // The sender is ignored; for example, ApplyScale raised with 2 for import 5 invokes
            // ApplyImportedScale with (5, 2).
            EventHandler<int> applyScale = (object _, int i) => _actions.ApplyImportedScale
                .Invoke(new KeyValuePair<int, int>(id, i)); ;
            EventHandler<int> applyUpVector = (object _, int i) => _actions.ApplyUpVector
                .Invoke(new KeyValuePair<int, int>(id, i)); 
            EventHandler<int> applyImportUnit = (object _, int i) => _actions.ApplyImportUnit
                .Invoke(new KeyValuePair<int, int>(id, i)); ;
            EventHandler<int> applyObjectPosition = (object _, int i) => _actions.ApplyPivot
                .Invoke(new KeyValuePair<int, int>(id, i));
            // Mirror receives the id and axis as separate arguments instead of a KeyValuePair.
            EventHandler<MirrorAxis> applyMirrorAxis = (object sender, MirrorAxis axis) => _actions.Mirror
                .Invoke(id, axis);


            return new BoundingBoxLoadingCubeToolbarArguments(
                confirm: confirm,
                cancel: cancel,
                delete: delete, props)
            {
                PreviewScale = preview,
                ApplyScale = applyScale,
                ApplyUpVector = applyUpVector,
                ApplyImportUnit = applyImportUnit,
                ApplyObjectPosition = applyObjectPosition,
                ApplyMirrorAxis = applyMirrorAxis
            };
        }


        void CancelImporting(int id)
        {
            _actions.CancelImporting.Invoke(id);
        }

        /// <summary>
        /// Subscribers are notified before the loader runs its own confirmation; a missing id
        /// throws after the action has fired.
        /// </summary>
        void ConfirmImport(int id)
        {
            _actions.ConfirmImport.Invoke(id);
            _loaders[id].ConfirmImport();
        }

        void DeleteImport(int id)
        {
            _actions.DeleteImportedObject.Invoke(id);
        }

        public void SetTransformToCube(int id, TransformInfo info)
        {
            // Position updates are applied only while the outline is hidden, leaving an outlined
            // cube where it is.
            if (!_loaders[id].ShowCubeOutline)
                _loaders[id].transform.localPosition = info.LocalPosition;
        }


        public Transform GetCubeByID(int id)
        {
            return _loaders[id].transform;
        }

        private void OnCubeDestroyed(int id)
        {
            // The ContainsKey guard makes a repeated destroy callback a no-op, so FinishedLoader
            // is raised at most once per registered id.
            if (_loaders.ContainsKey(id))
            {
                DestroyGui(_loaders[id].gameObject, true);
                _loaders.Remove(id);
                _actions?.FinishedLoader?.Invoke(id);
            }
        }

        public void UpdateProgressValue(int id, float value, UnityEngine.Localization.LocalizedString localizedString = null)
        {
            _loaders[id].CurrentProgress = value;
            _loaders[id].LocaID = localizedString;
        }

        public void UpdateProgressValue(int id, float value, CreationStates standardLocaIdState)
        {
            _loaders[id].CurrentProgress = value;
            // The creation state is translated into a localized string by the profile.
            _loaders[id].LocaID = _profile.GetStandardLocaID(standardLocaIdState);
        }

        public void ShowLoadingCube(int id)
        {
            _loaders[id].ShowCubeOutline = true;
        }

        /// <summary>
        /// Unlike the one-argument overload, which only sets the outline flag, this passes value to
        /// the loader's HideLoadingCube.
        /// </summary>
        public void ShowLoadingCube(int id, bool value) {
            _loaders[id].HideLoadingCube(value);
        }
    }
}
