/*
 * Renders a chosen camera on demand at a fixed rate, and turns a shared billboard update job
 * toward that camera only while it renders. The component polls the scheduler until a
 * BillboardUpdateJob exists. SetRenderingState(true), or enabling with autoStart, starts a loop
 * that renders the camera at the end of the frame and then waits. Render-pipeline callbacks around
 * that camera point the job at the camera before drawing and run it again with its usual target
 * afterwards.
 */
using System;
using System.Threading;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using Cysharp.Threading.Tasks;
using JobIt.Runtime.Impl.JobScheduler;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;

namespace _Absorber.App.Jobs
{
    public class OrthoBillboardIntercept : SerializedMonoBehaviour
    {
        [SerializeField]
        private Camera targetCam;
        private BillboardUpdateJob _targetJob;
        /// <summary>
        /// Seconds between renders; the default gives 24 renders per second.
        /// </summary>
        private float _delay = 1f / 24f;
        public bool autoStart;

        private CancellationTokenSource _cts = new ();
        
        [SerializeField]
        public float TargetHz
        {
            // Converts between rate and period: setting 30 stores about 0.0333 seconds, and
            // reading converts it back to 30.
            get => 1f / _delay;
            set => _delay = 1f / value;
        }

        private void OnEnable()
        {
            if (_targetJob == null)
            {
                // Polled across frames because the scheduler may not have the job yet. Stops when
                // the job is found or this object is destroyed.
                FindJob(this.GetCancellationTokenOnDestroy()).Forget();
            }

            if (autoStart)
            {
                SetRenderingState(true);
            }
            
            RenderPipelineManager.beginCameraRendering += OnPreRenderEvent;
            RenderPipelineManager.endCameraRendering   += OnPostRenderEvent;
        }

        private void OnDisable()
        {
            if (autoStart)
            {
                SetRenderingState(false);
            }
            RenderPipelineManager.beginCameraRendering -= OnPreRenderEvent;
            RenderPipelineManager.endCameraRendering   -= OnPostRenderEvent;
        }

        private async UniTaskVoid FindJob(CancellationToken cancelToken)
        {
            while (cancelToken.IsCancellationRequested == false && _targetJob == null)
            {
                _targetJob = UpdateJobScheduler.GetJobObject<BillboardUpdateJob, Core.Jobs.Structs.BillboardElement>();
                await UniTask.NextFrame(cancelToken);
            }
        }

        public void SetRenderingState(bool state)
        {
            if (state)
            {
                // Cancelling first stops any running loop, so only the new Render loop continues.
                // The new source is linked to destroy, so the loop also ends with the object.
                _cts.Cancel();
                _cts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
                Render(_cts.Token).Forget();
            }
            else
            {
                if (!_cts.IsCancellationRequested)
                {
                    _cts.Cancel();
                }
            }
        }

        private async UniTaskVoid Render(CancellationToken cancelToken)
        {
            if (PlatformUtils.IsRunningHeadless)
                return;
            
            while (cancelToken.IsCancellationRequested == false)
            {
                // push forward but after beginning rendering
                await UniTask.WaitForEndOfFrame(this, cancelToken);
                if (cancelToken.IsCancellationRequested) return;

                // This manual render triggers the pipeline callbacks below for targetCam.
                targetCam.Render();


                // The wait follows the render, so each cycle takes _delay plus the time until the
                // next end of frame.
                await UniTask.Delay(TimeSpan.FromSeconds(_delay), cancellationToken: cancelToken);
            }
        }

        private void OnPostRenderEvent(ScriptableRenderContext context, Camera camera)
        {
            if (camera != targetCam)
                return;

            if (!Application.isPlaying)
            {
                return;
            }

            if (_targetJob == null)
            {
                return;
            }
            
            // Runs the job synchronously with the restored target, so billboards face their usual
            // target again after this camera has drawn.
            _targetJob.StartJob();
            _targetJob.EndJob();
        }

        void OnPreRenderEvent(ScriptableRenderContext context, Camera camera)
        {
            if (camera != targetCam)
                return;
            
            if (!Application.isPlaying)
            {
                return;
            }
            
            if (_targetJob == null)
            {
                return;
            }

            // The flag and the target are restored right after the synchronous run, so only this
            // camera's draw sees billboards turned toward it.
            _targetJob.isInterceptRender = true;
            var oldTransform      = _targetJob.billboardTarget;
            _targetJob.billboardTarget = targetCam.transform;
            _targetJob.StartJob();
            _targetJob.EndJob();
            _targetJob.billboardTarget = oldTransform;
            _targetJob.isInterceptRender = false;
        }
    }
}
