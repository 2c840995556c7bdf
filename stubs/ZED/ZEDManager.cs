// Stand-in for the ZED SDK's ZEDManager component (stereo camera SDK): no camera is attached, so it never becomes ready and reports CAMERA_NOT_DETECTED.
using sl;
using UnityEngine;

public class ZEDManager : MonoBehaviour
{
    public delegate void ZEDManagerDelegate();

    public event ZEDManagerDelegate OnZEDReady;
    public event ZEDManagerDelegate OnZEDDisconnected;

    public ERROR_CODE ZEDGrabError { get; private set; } = ERROR_CODE.CAMERA_NOT_DETECTED;

    public bool IsZEDReady { get; private set; }
}
