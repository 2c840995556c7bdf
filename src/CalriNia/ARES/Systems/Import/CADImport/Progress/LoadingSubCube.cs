/*
 * Stretches a sub-cube along one axis to show progress and disables its attached renderers while
 * the value is zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    public class LoadingSubCube : MonoBehaviour
    {
        private float _currentProgress;
        public Vector3 ExpandingDirection = Vector3.right;
        public List<MeshRenderer> AttachedRenderer = new List<MeshRenderer>();
        public bool Inverted;

        private bool _rendererState = false;
        
        public float CurrentProgress
        {
            get => _currentProgress;
            set => SetProgress(value);
        }

        private void SetProgress(float progress)
        {
            var invDirection = Vector3.one - ExpandingDirection;

            // Example: ExpandingDirection (1,0,0) and progress 0.25 give localScale (0.25,1,1), or
            // (0.75,1,1) when inverted. Values outside 0..1 are clamped first.
            progress = Mathf.Clamp(progress, 0, 1);

            progress = Inverted ? (1 - progress) : progress;
            
            // Stores the value after inversion, so the getter returns the inverted value for
            // inverted cubes.
            _currentProgress = progress;
            transform.localScale = invDirection + ExpandingDirection * progress;

            // Renderers switch only when the zero state changes; since the state starts false, the
            // first non-zero value enables them.
            if (_rendererState != (!(_currentProgress == 0)))
            {
                _rendererState = !(_currentProgress == 0);
                
                foreach (var mr in AttachedRenderer)
                {
                    mr.enabled = _rendererState;
                }
            }
        }
    }
}
