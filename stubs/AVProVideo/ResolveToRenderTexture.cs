// Stand-in for AVPro Video's RenderHeads.Media.AVProVideo.ResolveToRenderTexture (video playback plug-in): the render texture a player's frames are resolved into; nothing is drawn.
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class ResolveToRenderTexture : MonoBehaviour
    {
        [SerializeField] private MediaPlayer _mediaPlayer;
        [SerializeField] private RenderTexture _targetTexture;

        public MediaPlayer MediaPlayer { get => _mediaPlayer; set => _mediaPlayer = value; }

        public RenderTexture TargetTexture { get => _targetTexture; set => _targetTexture = value; }
    }
}
