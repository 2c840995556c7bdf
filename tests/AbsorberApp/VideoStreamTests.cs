using System.Collections.Generic;
using _Absorber.Infrastructure.Utility.VideoStream.Abstract;
using Plugins.UnityClientPlugins.AVProVideo;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using Xunit;
using NetworkVideoStreamInformation = _Absorber.Core.Devices.Messages.MessageStructs.NetworkVideoStreamInformation;

namespace Tests.AbsorberApp
{
    // 008 AVPro player of a map object's video window: stream information sizes the canvas, play,
    // pause and stop move the stream state (each change reported once) and open or close the
    // media at the stream's address; mute and volume go to the media player.
    [Collection(EngineCollection.Name)]
    public class VideoStreamTests
    {
        [Fact]
        public void TheStreamStateFollowsPlayPauseAndStopAndOpensTheStreamAddress()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                var go = TestScene.Inactive("VideoWindow");
                var media = go.AddComponent<MediaPlayer>();
                var player = go.AddComponent<AvProAbsorberPlayer>();
                var canvas = new GameObject("Canvas").transform;
                var holder = new GameObject("PlayerHolder");
                TestScene.Field(player, "setSize", true);
                TestScene.Field(player, "size", 0.5f);
                TestScene.Field(player, "_streamRenderCanvas", canvas);
                TestScene.Field(player, "_playerHolder", holder.transform);
                var opened = new List<string>();
                media.Events.AddListener((p, type, _) => { if (type == MediaPlayerEvent.EventType.Error) opened.Add(p.MediaPath.Path); });
                // As the prefab wires the player's error handler to the media player's events.
                media.Events.AddListener(player.OnStreamError);
                go.SetActive(true);
                var states = new List<IVideoStreamPlayer.StreamStates>();
                player.OnStreamStateChange += states.Add;

                const string uri = "rtsp://127.0.0.1:8554/drone7";
                player.SetStreamInformation(new NetworkVideoStreamInformation { VideoStreamUri = uri, HorizontalResolution = 1920, VerticalResolution = 1080 });
                Assert.Equal(0.5f * 1920f / 1080f, canvas.localScale.x, 4);
                Assert.Equal(0.5f, canvas.localScale.y, 4);
                // A new address is only taken in; the stream starts when the window is shown.
                Assert.False(player.IsPlaying);
                scene.Frames(2);
                Assert.Empty(opened);

                player.ShowPlayer();
                scene.Frames(2);
                Assert.True(holder.activeSelf);
                Assert.True(player.IsPlaying);
                Assert.Equal(new[] { uri }, opened);
                // The stand-in has no decoder: the open fails and the player closes the media.
                Assert.Null(media.MediaPath);

                player.AudioVolume = 0.25f;
                player.AudioMute = true;
                Assert.Equal(0.25f, media.AudioVolume);
                Assert.True(media.AudioMuted);

                player.PlayStream();
                player.PauseStream();
                player.PauseStream();
                player.UnpauseStream();
                player.HidePlayer();
                Assert.False(holder.activeSelf);
                Assert.False(player.IsPlaying);
                Assert.Equal(new[]
                {
                    IVideoStreamPlayer.StreamStates.Running, IVideoStreamPlayer.StreamStates.Paused,
                    IVideoStreamPlayer.StreamStates.Running, IVideoStreamPlayer.StreamStates.Paused
                }, states);

                // Another size alone is the same stream; a new stream id on the same address reopens it.
                player.SetStreamInformation(new NetworkVideoStreamInformation { VideoStreamUri = uri, HorizontalResolution = 1280, VerticalResolution = 1280 });
                Assert.Equal(0.5f * 1920f / 1080f, canvas.localScale.x, 4);
                player.SetStreamInformation(new NetworkVideoStreamInformation { VideoStreamUri = uri, StreamId = 2, HorizontalResolution = 1280, VerticalResolution = 1280 });
                scene.Frames(2);
                Assert.Equal(0.5f, canvas.localScale.x, 4);
                Assert.Equal(new[] { uri, uri }, opened);
                Assert.True(player.IsPlaying);
            });
        }
    }
}
