/*
 * Gives each component at most one entry in the update job scheduler, describing a target
 * transform, a curve index and a minimum and maximum scale for the scaling job. Init, SetData and
 * OnEnable can each be the first call. The _isRegistered flag chooses between Register and
 * UpdateJobData so that no component is registered twice. OnDisable withdraws the entry and clears
 * the flag.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Jobs.Utility;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using _Absorber.Infrastructure.Managers.Marker.Abstract;
using JobIt;
using JobIt.Runtime.Impl.JobScheduler;
using Unity.Collections;
using UnityEngine;

namespace _Absorber.App.Markers.Utility
{
    public class ModelScaleToZoom : ModelScaleToZoomBase
    {
        /// <summary>
        /// Selects the job's curve; Init and SetData overwrite it.
        /// </summary>
        [SerializeField] public int curveIndex;
        [SerializeField] private float minScaleMagnitude = 0.1f;
        [SerializeField] private float maxScaleMagnitude = 1f;
        [SerializeField] private Transform target;

        private ModelScaleToZoomJobElement _jobData;
        private bool _isRegistered = false;
        
        /// <summary>
        /// Arguments of 0 or below fall back to the serialized magnitudes. For example, Init(2, 0,
        /// 3) gives minimum 0.1 by default and maximum 3. Unlike SetData, the serialized fields
        /// keep their old values, so a later disable and enable registers those values instead.
        /// </summary>
        public void Init(int index, float minScale = 0, float maxScale = 0)
        {
            curveIndex = index;
            
            if (target == null)
            {
                target = transform;
            }

            _jobData.Target = target;
            _jobData.CurveIndex = index;
            _jobData.MaxScale = maxScale > 0 ? maxScale : maxScaleMagnitude;
            _jobData.MinScale = minScale > 0 ? minScale : minScaleMagnitude;

            
            if (!_isRegistered)
            {
                UpdateJobScheduler.Register<ModelScaleToZoomJob, ModelScaleToZoomJobElement>(this, _jobData);
            }
            else
            {
                UpdateJobScheduler.UpdateJobData<ModelScaleToZoomJob, ModelScaleToZoomJobElement>(this, _jobData);
            }
            _isRegistered = true;
        }

        private void OnEnable()
        {
            // Skips registration when Init or SetData already registered, and when no target is
            // assigned, leaving registration to those calls.
            if (target == null || _isRegistered) return;

            _jobData.Target = target;
            _jobData.CurveIndex = curveIndex;
            _jobData.MaxScale = maxScaleMagnitude;
            _jobData.MinScale = minScaleMagnitude;

            UpdateJobScheduler.Register<ModelScaleToZoomJob, ModelScaleToZoomJobElement>(this, _jobData);
            _isRegistered = true;
        }

        private void OnDisable()
        {
            if (_isRegistered)
            {
                UpdateJobScheduler.Withdraw<ModelScaleToZoomJob, ModelScaleToZoomJobElement>(this);
            }
            // Cleared in every case so that the next enable registers afresh.
            _isRegistered = false;
        }

        /// <summary>
        /// Also writes the serialized fields, so these values survive a disable and re-enable.
        /// </summary>
        public override void SetData(float min, float max, int index, Transform targetTransform)
        {
            minScaleMagnitude = min;
            maxScaleMagnitude = max;
            curveIndex = index;
            target = targetTransform;

            _jobData.Target = targetTransform;
            _jobData.CurveIndex = index;
            _jobData.MaxScale = maxScaleMagnitude;
            _jobData.MinScale = minScaleMagnitude;
            
            if (_isRegistered)
            {
                UpdateJobScheduler.UpdateJobData<ModelScaleToZoomJob, ModelScaleToZoomJobElement>(this, _jobData);
            }
            else
            {
                UpdateJobScheduler.Register<ModelScaleToZoomJob, ModelScaleToZoomJobElement>(this, _jobData);
                _isRegistered = true;
            }
        }
    }
}
