// Stand-in for Unity's UnityEngine.Video.VideoPlayer (video module): playback state, time and events without decoding (no video is rendered).
// Prepare() completes on the next frame; Play() advances time with the frame loop and raises loopPointReached at the end of a clip of known length.
using System;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public delegate void TimeEventHandler(VideoPlayer source, double seconds);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event EventHandler started;
        public event EventHandler frameDropped;
        public event ErrorEventHandler errorReceived;
        public event EventHandler seekCompleted;
        public event TimeEventHandler clockResyncOccurred;
        public event FrameReadyEventHandler frameReady;

        bool m_Prepared;
        bool m_Playing;
        bool m_Paused;
        double m_Time;
        double m_LastTick;

        public VideoSource source { get; set; }
        public string url { get; set; }
        public VideoClip clip { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public Camera targetCamera { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Renderer targetMaterialRenderer { get; set; }
        public string targetMaterialProperty { get; set; } = "_MainTex";
        public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitVertically;
        public float targetCameraAlpha { get; set; } = 1f;
        public Video3DLayout targetCamera3DLayout { get; set; }
        /// <summary>
        /// texture is simply targetTexture here, so it stays null unless a target texture is set,
        /// while in Unity it is the texture the player is currently rendering frames into.
        /// </summary>
        public Texture texture => targetTexture;
        public bool isPrepared => m_Prepared;
        public bool waitForFirstFrame { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        /// <summary>
        /// These capability flags are fixed at true here, while Unity reports them per source and
        /// platform.
        /// </summary>
        public bool canSetTime => true;
        public bool canSetSkipOnDrop => true;
        public bool canStep => true;
        public bool canSetTimeSource => true;
        public bool canSetPlaybackSpeed => true;
        public bool isLooping { get; set; }
        public bool skipOnDrop { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public bool sendFrameReadyEvents { get; set; }
        public VideoTimeSource timeSource { get; set; }
        public VideoTimeReference timeReference { get; set; }
        public double externalReferenceTime { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        /// <summary>
        /// No audio is decoded here: the track count is 0, and the per-track audio methods below
        /// ignore their arguments and return fixed values, while Unity reports and controls the
        /// tracks of the source.
        /// </summary>
        public ushort audioTrackCount => 0;
        public ushort controlledAudioTrackCount { get; set; }
        public uint width => clip != null ? clip.width : 0;
        public uint height => clip != null ? clip.height : 0;
        /// <summary>
        /// The pixel aspect ratio is fixed at 1:1 here, while Unity reads it from the source.
        /// </summary>
        public uint pixelAspectRatioNumerator => 1;
        public uint pixelAspectRatioDenominator => 1;
        public float frameRate => clip != null ? (float)clip.frameRate : 0f;
        public ulong frameCount => clip != null ? clip.frameCount : 0;
        public double length => clip != null ? clip.length : 0;
        public double clockTime => m_Time;

        public double time
        {
            get => m_Time;
            // Setting time raises seekCompleted at once here, while Unity seeks asynchronously and
            // raises the event when the seek finishes.
            set { m_Time = Math.Max(0, value); seekCompleted?.Invoke(this); }
        }

        public long frame
        {
            get => frameRate > 0 ? (long)(m_Time * frameRate) : 0;
            set { if (frameRate > 0) time = value / frameRate; }
        }

        public void Prepare()
        {
            if (m_Prepared) return;
            if (source == VideoSource.Url && string.IsNullOrEmpty(url))
            {
                errorReceived?.Invoke(this, "VideoPlayer cannot play url : empty URL");
                return;
            }
            if (source == VideoSource.Url && Uri.TryCreate(url, UriKind.Absolute, out var u) && u.IsFile && !System.IO.File.Exists(u.LocalPath))
            {
                errorReceived?.Invoke(this, "VideoPlayer cannot play url : " + url);
                return;
            }
            Engine.Schedule(Time.timeAsDouble, () =>
            {
                m_Prepared = true;
                prepareCompleted?.Invoke(this);
            });
        }

        public void Play()
        {
            if (!m_Prepared) Prepare();
            bool wasPlaying = m_Playing;
            m_Playing = true;
            m_Paused = false;
            m_LastTick = Time.timeAsDouble;
            VideoClock.Register(this);
            if (!wasPlaying) started?.Invoke(this);
        }

        public void Pause() { if (m_Playing) { Advance(); m_Paused = true; } }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0;
            m_Prepared = false;
        }

        public void StepForward()
        {
            if (frameRate > 0) m_Time += 1.0 / frameRate;
            frameReady?.Invoke(this, frame);
        }

        public bool IsAudioTrackEnabled(ushort trackIndex) => false;
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public string GetAudioLanguageCode(ushort trackIndex) => "";
        public ushort GetAudioChannelCount(ushort trackIndex) => 0;
        public uint GetAudioSampleRate(ushort trackIndex) => 0;
        public void SetDirectAudioMute(ushort trackIndex, bool mute) { }
        public bool GetDirectAudioMute(ushort trackIndex) => false;
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { }
        public float GetDirectAudioVolume(ushort trackIndex) => 1f;
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
        public AudioSource GetTargetAudioSource(ushort trackIndex) => null;

        /// <summary>Advances playback time with the frame clock; raises loopPointReached at the end of a clip whose length is known.</summary>
        internal void Advance()
        {
            double now = Time.timeAsDouble;
            if (!isPlaying) { m_LastTick = now; return; }
            m_Time += (now - m_LastTick) * playbackSpeed;
            m_LastTick = now;
            if (sendFrameReadyEvents) frameReady?.Invoke(this, frame);
            if (length > 0 && m_Time >= length)
            {
                loopPointReached?.Invoke(this);
                if (isLooping) m_Time %= length;
                else { m_Time = length; m_Playing = false; }
            }
        }

        internal static class VideoClock
        {
            static readonly System.Collections.Generic.List<VideoPlayer> s_Players = new System.Collections.Generic.List<VideoPlayer>();
            static bool s_Hooked;

            internal static void Register(VideoPlayer p)
            {
                if (!s_Players.Contains(p)) s_Players.Add(p);
                if (!s_Hooked)
                {
                    s_Hooked = true;
                    Engine.BeforeLateUpdate += Tick;
                }
            }

            static void Tick()
            {
                s_Players.RemoveAll(p => p == null);
                foreach (var p in s_Players.ToArray()) p.Advance();
            }
        }
    }

    public sealed class VideoClip : Object
    {
        public string originalPath { get; set; } = "";
        public ulong frameCount { get; set; }
        public double frameRate { get; set; } = 30;
        public double length => frameRate > 0 ? frameCount / frameRate : 0;
        public uint width { get; set; }
        public uint height { get; set; }
        /// <summary>
        /// The clip's pixel aspect, sRGB flag and audio track count are fixed here, while Unity
        /// reads them from the imported clip.
        /// </summary>
        public uint pixelAspectRatioNumerator => 1;
        public uint pixelAspectRatioDenominator => 1;
        public bool sRGB => true;
        public ushort audioTrackCount => 0;
    }

    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoAspectRatio { NoScaling = 0, FitVertically = 1, FitHorizontally = 2, FitInside = 3, FitOutside = 4, Stretch = 5 }
    public enum Video3DLayout { No3D = 0, SideBySide3D = 1, OverUnder3D = 2 }
    public enum VideoTimeSource { AudioDSPTimeSource = 0, GameTimeSource = 1 }
    public enum VideoTimeReference { Freerun = 0, InternalTime = 1, ExternalTime = 2 }
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }
}
