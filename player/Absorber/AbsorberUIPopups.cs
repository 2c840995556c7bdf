using _Absorber.AppUI.UIBuilder.Popups;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Utility.VideoStream.Abstract;
using _Absorber.Infrastructure.Utility.VideoStream.Impl;
using Plugins.UnityClientPlugins.AVProVideo.Extensions;
using RenderHeads.Media.AVProVideo;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// UIClientScene's popup builders (018): each listens on its Doozy stream and opens its menu on the popup view — the
    /// favourite, asset, group, camera-marker, tileset-adjustment and GeoJSON editors, and the video window on the
    /// scene's AVPro player. (The obsolete MapSettingsMenuBuilder is not in the scene: the map view's settings button
    /// opens that menu itself.)
    /// </summary>
    public static class AbsorberUIPopups
    {
        public static void Populate()
        {
            var popups = new GameObject("Popups");
            popups.SetActive(false);
            popups.AddComponent<AddFavoriteMenuBuilder>();
            popups.AddComponent<AssetMenuBuilder>();
            popups.AddComponent<GroupEditMenuBuilder>();
            popups.AddComponent<CameraEditMenuBuilder>();
            popups.AddComponent<TilesetAdjustmentMenuBuilder>();
            // The placement cursor GeoJSON creation shows over the map.
            AbsorberScenes.Set(popups.AddComponent<GeojsonMenuBuilder>(), "cursorTexture", new Texture2D(32, 32));

            var media = popups.AddComponent<MediaPlayer>();
            var resolve = popups.AddComponent<ResolveToRenderTexture>();
            resolve.TargetTexture = new RenderTexture(1280, 720, 0);
            var player = popups.AddComponent<AvProUiToolkitPlayer>();
            AbsorberScenes.Set(player, "mediaPlayer", media);
            AbsorberScenes.Set(player, "renderResolver", resolve);
            AbsorberScenes.Set(popups.AddComponent<UiVideoStreamerMenuBuilder>(), "player",
                new InterfaceReference<IUIVideoPlayer> { UnderlyingValue = player });
            popups.SetActive(true);
        }
    }
}
