/*
 * Builds the video window in code under the given menu and returns its UnifiedVideoWindow. A
 * holder carries the render canvas, the four view toggle buttons and the live player. A
 * point-of-view camera under its own pivot renders into a texture, and a hidden screen beside the
 * buttons carries the renderer, texture controller, manipulator and field-of-view loader that show
 * it. Every reference is set by serialized field name through AbsorberScenes.Set.
 */
using _Absorber.App.UI.VideoWindow;
using _Absorber.Infrastructure.Utility.VideoStream;
using _Absorber.Infrastructure.Utility.VideoStream.Abstract;
using _Absorber.Infrastructure.Visual;
using _Absorber.Infrastructure.Visual.Abstractions;
using Microsoft.MixedReality.Toolkit.UI;
using Plugins.UnityClientPlugins.AVProVideo;
using RenderHeads.Media.AVProVideo;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The XR asset menu's video window (006 UnifiedVideoWindow, its prefab is not in the repo): live video through 008's
    /// AVPro player (a 0.3 m canvas sized to the stream), first and third person and projection views from the point-of-view
    /// camera onto the window's screen, and the buttons choosing between them.
    /// </summary>
    internal static class AbsorberVideoWindow
    {
        public static UnifiedVideoWindow Add(GameObject menu)
        {
            var go = AbsorberScenes.Child(menu, "VideoWindow");
            var window = go.AddComponent<UnifiedVideoWindow>();
            var holder = AbsorberScenes.Child(go, "WindowHolder");
            var canvas = AbsorberScenes.Child(holder, "RenderCanvas");
            AbsorberScenes.Set(window, "_renderCanvas", canvas.transform);
            AbsorberScenes.Set(window, "_videoWindowHolder", holder);
            // Each tuple pairs the window's serialized field with the holder child the toggle
            // button is built on; for example, _firstPersonButton gets the toggle built on
            // FirstPerson.
            foreach (var (field, name) in new[] { ("_liveVideoButton", "LiveVideo"), ("_firstPersonButton", "FirstPerson"),
                         ("_thirdPersonButton", "ThirdPerson"), ("_projectionButton", "Projection") })
                AbsorberScenes.Set(window, field, AbsorberXrButtons.Ref<IGenericButton>(AbsorberXrButtons.Link(AbsorberScenes.Child(holder, name), toggle: true)));

            var playerObject = AbsorberScenes.Child(holder, "LivePlayer");
            var media = playerObject.AddComponent<MediaPlayer>();
            var player = playerObject.AddComponent<AvProAbsorberPlayer>();
            AbsorberScenes.Set(player, "_mediaPlayer", media);
            AbsorberScenes.Set(player, "setSize", true);
            AbsorberScenes.Set(player, "size", 0.3f);
            AbsorberScenes.Set(player, "_streamRenderCanvas", AbsorberScenes.Child(playerObject, "StreamCanvas").transform);
            AbsorberScenes.Set(player, "_playerHolder", AbsorberScenes.Child(playerObject, "PlayerHolder").transform);
            AbsorberScenes.Set(window, "_player", AbsorberXrButtons.Ref<IVideoStreamPlayer>(player));

            var pivot = AbsorberScenes.Child(go, "PovCameraPivot");
            var camera = AbsorberScenes.Child(pivot, "PovCamera").AddComponent<Camera>();
            // The camera renders into its own 512 × 512 texture with a 24-bit depth buffer instead
            // of to the display.
            camera.targetTexture = new RenderTexture(512, 512, 24);
            AbsorberScenes.Set(window, "_povCamera", camera);
            AbsorberScenes.Set(window, "_povCameraPivot", pivot.transform);
            var screen = AbsorberScenes.Child(holder, "PovScreen");
            // The screen starts inactive; it carries the point-of-view output, not the live
            // stream.
            screen.SetActive(false);
            var renderer = screen.AddComponent<MeshRenderer>();
            // One material is created and shared: the renderer's sharedMaterial is the same
            // instance the field-of-view loader gets as targetMaterial, so a texture either
            // component puts on it shows on the same screen.
            renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            var textures = screen.AddComponent<MaterialTextureController>();
            AbsorberScenes.Set(textures, "targetRenderer", renderer);
            AbsorberScenes.Set(window, "_textureController", textures);
            AbsorberScenes.Set(window, "_povPlayer", screen);
            AbsorberScenes.Set(window, "screenMovementController", screen.AddComponent<ObjectManipulator>());
            var projection = screen.AddComponent<LoadTextureForFov>();
            AbsorberScenes.Set(projection, "targetRenderer", renderer);
            AbsorberScenes.Set(projection, "targetMaterial", renderer.sharedMaterial);
            AbsorberScenes.Set(window, "textureLoader", projection);
            return window;
        }
    }
}
