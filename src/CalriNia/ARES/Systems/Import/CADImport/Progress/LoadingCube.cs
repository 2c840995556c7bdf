/*
 * Progress cube made of sub-cubes that stretch with the progress value, plus a loading indicator
 * and a localized progress text. Setting CurrentProgress passes the value to every sub-cube, and
 * FinalizeProgress deactivates the indicator and all sub-cubes. Release and OnDestroy report
 * through callback fields, passing the cube's ID, which ARESObjectLoader assigns.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    public class LoadingCube : CalriNiaGUIElement
    {
        [SerializeField]
        private GameObject _loadingIndicator = null;
        [Range(0, 1)]
        private float _currentProgress;
        [SerializeField]
        private float _currentScale;
        public Transform Scaler;
        public List<LoadingSubCube> LoadingSubCubes = new List<LoadingSubCube>();
        public int ID;
        public Action<int, Vector3, Quaternion> OnRelease;

        /// <summary>
        /// Raised from OnDestroy with ID.
        /// </summary>
        public Action<int> OnCubeDestroyed;

        [SerializeField]
        private GameObject _progressText;
        private LocalizedString _locaID;

        public float CurrentProgress
        {
            get => _currentProgress;
            set => SetProgress(value);
        }

        public LocalizedString LocaID
        {
            get => _locaID;
            set => SetLocaID(value);
        }

        private void SetLocaID(LocalizedString value)
        {
            // Skips repeat assignments; a null value is stored but not applied to the progress
            // text.
            if (_locaID == value) return;
            _locaID = value;
            if (_locaID == null) return;
            AddLocaIDToLocalizedContent(_progressText, _locaID);
        }

        public float Scale
        {
            get => _currentScale;
            set => SetScale(value);
        }

        private void SetScale(float scale)
        {
            if (Mathf.Approximately(_currentScale, scale)) return;
            _currentScale = scale;
            Scaler.localScale = Scale * Vector3.one;
        }

        private void SetProgress(float progress)
        {
            _currentProgress = progress;
            SetScale(Scale);
            
            foreach (var cube in LoadingSubCubes)
            {
                // Each sub-cube clamps and may invert the value itself, so the raw value is passed
                // on.
                cube.CurrentProgress = progress;
            }
        }

        
        public void Release()
        {
            // Passes the cube's current world position and rotation together with its id.
            OnRelease?.Invoke(ID, transform.position, transform.rotation);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            OnCubeDestroyed?.Invoke(ID);
        }

        public void FinalizeProgress()
        {
            _loadingIndicator.gameObject.SetActive(false);
            foreach (var loadingSubCube in LoadingSubCubes)
            {
                loadingSubCube.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The parameter acts as a visibility flag: true enables every renderer under the sub-cubes
        /// and activates the text, false turns them off.
        /// </summary>
        public void Hide(bool value)
        {
            foreach (var subCube in LoadingSubCubes)
            {
                var renderer = subCube.GetComponentsInChildren<Renderer>();
                foreach (var r in renderer)
                {
                    r.enabled = value;
                }
            }
            
            _progressText.SetActive(value);
        }
    }
}
