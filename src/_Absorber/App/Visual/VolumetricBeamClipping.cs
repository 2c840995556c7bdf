/*
 * Renders the child camera manually and then asks the depth buffer to process occlusion. This
 * happens only while the component is enabled, its position is inside the CamHeightData box, the
 * map zoom is at least 18, and the child renderer is visible. The camera is disabled first, so it
 * renders only through these calls.
 */
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using Sirenix.OdinInspector;
using System.Threading;
using _Absorber.Core.Services.Camera;
using UnityEngine;
using VLB;

namespace _Absorber.App.Visual
{
public class VolumetricBeamClipping : SerializedMonoBehaviour
{
    [SerializeField] 
    private DynamicOcclusionDepthBuffer depthBuffer;

    private Renderer _targetMesh;

    private Camera _targetCam;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        _targetCam = GetComponentInChildren<Camera>();
        _targetMesh = GetComponentInChildren<Renderer>();
        SetRenderState(this.GetCancellationTokenOnDestroy()).Forget();
    }

    async UniTaskVoid SetRenderState(CancellationToken token)
    {
        _targetCam.enabled = false;
        while (!token.IsCancellationRequested)
        {
            // An integer Random.Range excludes its maximum, so instances wait 1 to 4 frames, which
            // staggers their renders.
            await UniTask.DelayFrame(Random.Range(1, 5), PlayerLoopTiming.PostLateUpdate, token);
            if (enabled && 
                ScriptableObjectSingleton<CamHeightData>.Instance.IsPositionInBox(transform.position) 
                && ActiveMap.Current.GetZoomLevel() >= 18f
                && _targetMesh.isVisible)
            {
                _targetCam.Render();
                try
                {
                    // Any exception here is swallowed so the loop keeps running.
                    depthBuffer.ProcessOcclusionManually();
                }
                catch
                {
                    
                }
                // After a render, the loop waits 5 more frames, so successive renders are at least
                // 6 and at most 9 frames apart.
                await UniTask.DelayFrame(5, PlayerLoopTiming.PostLateUpdate, token); 
            } 
        }
        
    }
}
}
