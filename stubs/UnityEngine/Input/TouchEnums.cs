// Stand-in for Unity's UnityEngine input enums (input module): TouchPhase, TouchType, IMECompositionMode, DeviceOrientation, LocationServiceStatus.
namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum TouchType { Direct, Indirect, Stylus }

    public enum IMECompositionMode { Auto = 0, On = 1, Off = 2 }

    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }
}
