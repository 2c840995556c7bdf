using System;
using CalriNia.ARES.Systems.IsarIntegration;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an ISAR camera stream mixed with Unity content inside an overlay window. On enable it
/// takes two RawImages from the parent IsarOverlayWindow, clones a camera that renders into
/// ContentRenderTexture for the foreground image, and starts streaming. Each incoming frame moves
/// the cloned camera to the frame's extrinsic pose and puts the camera image in the background
/// image, so the rendered content follows the streaming camera. On disable the clone is destroyed
/// and streaming and the frame listener are removed.
/// </summary>
public class IsarLiveXRStrearmCameraMixerPanel : MonoBehaviour
{
    [SerializeField] Material _overlayMaterial;
    [Inject] private IsarCamControllerMono _isarCamController;
    [SerializeField] private Camera _unityCameraWithOutAlpha;
    [SerializeField] private RenderTexture ContentRenderTexture;

    RawImage _viewImage = null;
    RawImage _viewImageBackground = null;

    private Camera _unityCameraRefWithOutAlpha;
    private RenderTexture _unityCameraWithOutAplhaOutput;
    private IsarOverlayWindow _isarOverlayWindow;
    
    private const int ISAR_CAM_WIDTH = 1504;
    private const int ISAR_CAM_HEIGHT = 846;


    void OnDisable()
    {
        if (_unityCameraRefWithOutAlpha)
        {
            // After this destroy the field compares equal to null in Unity, so the next enable
            // makes a fresh clone through CreateUnityCamera.
            DestroyImmediate(_unityCameraRefWithOutAlpha.gameObject);
        }

        _viewImage.gameObject.SetActive(false);
        _viewImageBackground.gameObject.SetActive(false);

        _isarCamController.DeactivateCameraStreaming(this);
        _isarCamController.OnFrameAvailable.RemoveListener(IsarWebcamController_OnFrameAvailable);
        
    }

    void OnEnable()
    {
        // The overlay window is looked up only once and then reused across enable cycles.
        if (_isarOverlayWindow == null)
        {
            _isarOverlayWindow = GetComponentInParent<IsarOverlayWindow>();
        }
        _viewImage = _isarOverlayWindow.PreviewRef;
        _viewImageBackground = _isarOverlayWindow.Preview_Background_Ref;
        
        StartPreview();

        _isarCamController.OnFrameAvailable.AddListener(IsarWebcamController_OnFrameAvailable);
       
    }

    private void IsarWebcamController_OnFrameAvailable(IsarClientCameraData streamingCameraData)
    {
        // If reading the metadata throws, the warning is logged and this frame's background
        // texture is not replaced, because that assignment is inside the same try.
        try
        {
            Quaternion rotation = streamingCameraData.Metadata.extrinsics.rotation;
            Vector3 position = streamingCameraData.Metadata.extrinsics.GetPosition();

            if (_unityCameraRefWithOutAlpha)
            {
                _unityCameraRefWithOutAlpha.transform.SetPositionAndRotation(position,rotation);
            }

            _viewImageBackground.texture = streamingCameraData.ImageTexture;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Stream Webmcam Image encountered error reading the Rotation and Position Metadata: " + e);

        }
        
        
    }

    /// <summary>
    /// The ContextMenu attribute also lets this be run from the inspector. Not being initialized is
    /// only logged; streaming is activated anyway.
    /// </summary>
    [ContextMenu("Start Preview")]
    public void StartPreview()
    {
        CreateUnityCamera();

        _unityCameraRefWithOutAlpha.gameObject.SetActive(true);
     
        _viewImage.gameObject.SetActive(true);
        _viewImageBackground.gameObject.SetActive(true);

        if (!_isarCamController.IsInitialized)
        {
            Debug.LogError("Isar Cam Not Initialized ");
        }
        
        _isarCamController.ActivateCameraStreaming(this);
        
        ContentRenderTexture.isPowerOfTwo = false;
        _unityCameraRefWithOutAlpha.targetTexture = ContentRenderTexture;
        // A depth of -10 makes this camera render before cameras with a higher depth.
        _unityCameraRefWithOutAlpha.depth = -10;
        
        _viewImage.texture =  ContentRenderTexture;
    }

    private  void CreateUnityCamera()
    {
        if (_unityCameraRefWithOutAlpha == null)
        {
            _unityCameraRefWithOutAlpha = Instantiate(_unityCameraWithOutAlpha);
        }
    }
}
