using UnityEngine;
using UnityEngine.XR;
using UnityEngine.XR.Management;

/// <summary>
/// Keeps the XR focus plane on one object and uses position and orientation reprojection only while
/// enabled.
/// </summary>
public class FocusableObjectTest : MonoBehaviour
{
    [SerializeField]
    private GameObject _focusedObject;
    
    private XRDisplaySubsystem _displaySubsystem;

    private void Start()
    {
        _displaySubsystem = XRGeneralSettings.Instance.Manager.activeLoader.GetLoadedSubsystem<XRDisplaySubsystem>();
        _displaySubsystem.reprojectionMode = XRDisplaySubsystem.ReprojectionMode.PositionAndOrientation;

    }

    private void OnEnable()
    {
        // The null check is needed because OnEnable runs before Start has fetched the subsystem.
        if (_displaySubsystem != null && _displaySubsystem.running)
        {
            _displaySubsystem.reprojectionMode = XRDisplaySubsystem.ReprojectionMode.PositionAndOrientation;
        }
    }

    private void OnDisable()
    {
        if (_displaySubsystem != null && _displaySubsystem.running)
        {
            // Returns to orientation-only reprojection when disabled.
            _displaySubsystem.reprojectionMode = XRDisplaySubsystem.ReprojectionMode.OrientationOnly;
        }
    }

    private void Update()
    {
        if (_displaySubsystem.running)
        {
            // The plane normal faces the main camera, and zero velocity treats the plane as
            // stationary.
            _displaySubsystem.SetFocusPlane(_focusedObject.transform.position, -Camera.main.transform.forward, Vector3.zero);
            // setFocusPlane: position = world-space point located on the focus plane
            // normal = normal of the focus plane
            // velocity (optional) =  world space velocity of the focus plane. 
            // This parameter is required to properly reproject to time-warped frames.
        }
    }
}
