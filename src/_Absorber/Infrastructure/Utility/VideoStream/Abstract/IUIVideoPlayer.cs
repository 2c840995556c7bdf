using UnityEngine;

namespace _Absorber.Infrastructure.Utility.VideoStream.Abstract
{
    /// <summary>
    /// A video stream player drawn into a texture for a UI Toolkit window.
    /// </summary>
    public interface IUIVideoPlayer : IVideoStreamPlayer
    {
        RenderTexture VideoTexture { get; }
    }
}
