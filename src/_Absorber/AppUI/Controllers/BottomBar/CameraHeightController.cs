using System;
using System.Threading;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.AppUI.Utility;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

using _Absorber.Infrastructure.Maps.ActiveMap;

namespace _Absorber.AppUI.Controllers.BottomBar
{
    /// <summary>
    /// Controller used to calculate the current camera's height from the surface of the jmap.
    /// </summary>
    /// <remarks>
    /// Unity's elevation query system does not facilitate querying above the surface, so we assume height by plane offset.
    /// <br/>
    /// This means the reported height is not the absolute position of the camera. 
    /// </remarks>
    [UsedImplicitly]
    [Obsolete]
    public class CameraHeightController : IUlinkController
    {
        private CancellationTokenSource _updateSource = new();
        private VisualElement _root;
        private Label _visualLabel;
        private const float UpdateFrequencySeconds = 0.25f;

        public bool RuntimeOnly => false;

        public void OnSerialize(VisualElement element)
        {
            _root = element;
        }

        public void Bind()
        {
            _visualLabel = _root?.Q<Label>() ?? throw new MissingVisualElement(nameof(_visualLabel));
            _visualLabel.text = "Camera N/A m";
            // Ensure new token can be generated if Bind raised during play.
            if (!_updateSource.IsCancellationRequested)
            {
                _updateSource.Cancel();
                _updateSource.Dispose();
            }
            _updateSource = new CancellationTokenSource();
            RecalculateCameraHeight(_updateSource.Token).Forget();
            
        }

        public void Unbind()
        {
            _updateSource.Cancel();
        }

        private async UniTaskVoid RecalculateCameraHeight(CancellationToken token)
        {
            // The loop never starts without a label or an active map, and the check is not
            // repeated on later iterations.
            if (_visualLabel == null || ActiveMap.IsInvalid)
            {
                return;
            }

            while (!token.IsCancellationRequested)
            {
                // Frames without a main camera keep the last shown text.
                if(Camera.main != null)
                {
                    var currentCamPos = Camera.main.transform.position.y;
                    var jMapCenter = ScriptableObjectSingleton<CamHeightData>.Instance.GetJobData().GetMidpointInWorldY();
                    // World height above the map midpoint is scaled to map units, so the value is
                    // relative to that plane and is not an absolute altitude.
                    var currentHeight = (currentCamPos - jMapCenter.y) * ActiveMap.Current.GetMapScalingRatio();
                    _visualLabel.text = FormatDistance(currentHeight);
                }

                await UniTask.WaitForSeconds(UpdateFrequencySeconds, delayTiming: PlayerLoopTiming.Update,
                    cancellationToken: token);
            }
        }

        private static string FormatDistance(float distance)
        {
            // Values below 9999 are shown in whole metres, and larger values in kilometres with
            // one decimal. For example, 12345 is shown as "Camera 12.3km".
            return distance < 9999
                ? $"Camera {distance:F0}m"
                : $"Camera {distance / 1000:F1}km";
        }
    }
}
