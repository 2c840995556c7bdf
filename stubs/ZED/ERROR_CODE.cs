// Stand-in for the ZED SDK's sl.ERROR_CODE (stereo camera SDK): result codes of camera operations.
namespace sl
{
    public enum ERROR_CODE
    {
        SUCCESS = 0,
        FAILURE = 1,
        NO_GPU_COMPATIBLE = 2,
        NOT_ENOUGH_GPU_MEMORY = 3,
        CAMERA_NOT_DETECTED = 4
    }
}
