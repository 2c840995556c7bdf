// Stand-in for RockVR Video Capture's AudioCapture (video capture plug-in): the audio-listener capture component; records nothing here.
using UnityEngine;

namespace RockVR.Video
{
    public class AudioCapture : MonoBehaviour
    {
    }
}
