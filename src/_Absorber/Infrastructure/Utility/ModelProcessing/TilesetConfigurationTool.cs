/*
 * An on-screen IMGUI panel for adjusting loaded tilesets. Once a map and the services exist, it
 * caches tileset names from TilesetPinManager and lists them, mapping the chosen row back to that
 * tileset's metadata. With a selection it can centre the map on the tileset. Once the tileset's
 * pin has loaded, it drives the pin's TilesetPinEditTool to step position or rotation, change the
 * screen-space maximum and save metadata. Nothing is drawn until useGui is set and names have been
 * loaded.
 */
using System.Linq;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.Maps.MapSDK;
using _Absorber.Infrastructure.Services.Provider;
using Sirenix.OdinInspector;
using Cysharp.Threading.Tasks;
using UnityEngine;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps;
using _Absorber.Core.Maps.ModelTiles;
using UnityEngine.Serialization;
using _Absorber.Core.Singleton;
using Microsoft.Geospatial;

namespace _Absorber.Infrastructure.Utility.ModelProcessing
{
    /// <summary>
    /// Tool for helping manage the location, rotation metadata of loaded tilesets from special network api.
    /// </summary>
    public class TilesetConfigurationTool : SerializedMonoBehaviour
    {
        /// <summary>
        /// Reads -1 when no map is active and drops writes in that case, so the zoom slider has no
        /// effect until a map exists.
        /// </summary>
        private float MapZoom
        {
            get => !ActiveMap.Current ? -1 : ActiveMap.Current.GetZoomLevel();
            set
            {
                if (ActiveMap.Current)
                    ActiveMap.Current.SetZoomLevel(value);
            }
        }
        
        /// <summary>
        /// Holds the selected metadata, the pin found for it (written by IsPinValid through its out
        /// parameter), and the list labels. The labels keep GetTilesetData order, so a row index
        /// picks the matching metadata.
        /// </summary>
        NetworkedTilesetData? _currentMetadata = null;
        ITilesetPin _currentPin = null;
        string[] _currentLayerNames = null;
        
        #region Awake

        public bool useGui = false;
        public void Awake()
        {
            AwakeAsync().Forget();
        }

        async UniTaskVoid AwakeAsync()
        {
            // Waits, checking at the end of each frame, until a map is active, then waits for
            // services to load. destroyCancellationToken stops both waits if the object is
            // destroyed first.
            await UniTask.WaitUntil(() => ActiveMap.Current != null, PlayerLoopTiming.LastUpdate, destroyCancellationToken);
            await ServicesLoader.AwaitServicesLoaded(destroyCancellationToken);
            if(destroyCancellationToken.IsCancellationRequested)
                return;
            // OnGUI draws nothing until this list exists; after that only LoadTilesetNames
            // refreshes it.
            _currentLayerNames = MonoBehaviourSingleton<TilesetPinManager>.Instance.GetTilesetData().Select(x => x.tilesetName).ToArray();
        }

        #endregion
        
        #region Tools

        /// <summary>
        /// Does nothing without a selection. It moves the map to the tileset's latitude and
        /// longitude and ignores altitude.
        /// </summary>
        public void CenterOnTileset()
        {
            if (_currentMetadata == null)
                return;
            var loc = _currentMetadata.Value.LatLonAlt;
            ActiveMap.Current.CenterMap(loc.LatitudeInDegrees, loc.LongitudeInDegrees);
        }

        ValueDropdownList<NetworkedTilesetData> GetActiveMetadata()
        {
            var metadatas = MonoBehaviourSingleton<TilesetPinManager>.Instance.GetTilesetData();
            var list = new ValueDropdownList<NetworkedTilesetData>();
            foreach (var metadata in metadatas)
                list.Add(metadata.tilesetName, metadata);
            return list;
        }

        /// <summary>
        /// Returns true when the pin lookup succeeds. Otherwise the assignment clears the cached
        /// pin (it always compares equal to null), and the result is whether any metadata is
        /// selected, since Nullable.Equals(null) is true only when it has no value.
        /// </summary>
        bool IsMetadataValid() => IsPinValid() || (_currentPin = null) == null && !_currentMetadata.Equals(null);
        
        /// <summary>
        /// Looks up the pin for the selected metadata and stores it in _currentPin as a side
        /// effect, so every call refreshes the cached pin.
        /// </summary>
        bool IsPinValid()
        {
            if (_currentMetadata == null || _currentMetadata.Equals(null))
                return false;
            return MonoBehaviourSingleton<TilesetPinManager>.Instance.GetPinByMetadata(_currentMetadata.Value, out _currentPin);
        }

        #endregion
        
        #region GUI

        /// <summary>
        /// A value of -1 means no row is selected. _guiSsMult treats any value at or below 0 as not
        /// yet read and reloads it from the pin's ssMult, so dragging its slider to 0 snaps back to
        /// the pin's value on the next frame.
        /// </summary>
        int _guiGridId = -1;
        float _guiEditInput = 1;
        float _guiSsMult = -1;
        bool _guiPosMode = true;
        float _guiGeoOff = 0;
        private Vector2 _guiScroll;
        public void SetGuiState(bool state)
        {
            useGui = state;
        }

        Vector3 _guiEulerOffset;
        Vector3 _guiTranslationOffset;

        void OnGUI()
        {
            if (!useGui)
                return;
            
            if (_currentLayerNames == null || _currentLayerNames.Length == 0)
                return;

            // All controls sit in one area placed 20 by 200 pixels from the top left, sized to 80%
            // of screen width and two thirds of screen height. The list column and the control
            // column sit side by side.
            GUILayout.BeginArea(new Rect(20, 200, Screen.width / 1.25f, Screen.height / 1.5f));

            GUILayout.BeginHorizontal();
            
            if (GUILayout.Button("Reload Tilesets"))
            {
                LoadTilesetNames();
            }

            _guiScroll = GUILayout.BeginScrollView(_guiScroll);
            _guiGridId = GUILayout.SelectionGrid(_guiGridId, _currentLayerNames, 1);
            GUILayout.EndScrollView();
            
            GUILayout.BeginVertical();
            
            GUILayout.Label($"Current Zoom is {MapZoom:00.00}");
            MapZoom = GUILayout.HorizontalSlider(MapZoom, 5, 20);

                if (IsMetadataValid() && GUILayout.Button("Center to tile"))
                {
                    CenterOnTileset();
                }
            
                var pinIsValid = IsPinValid();

                // A pin whose object has no parent yet is shown as still loading. Edit controls
                // appear only once it is parented and returns a TilesetPinEditTool.
                if (pinIsValid && _currentPin != null && _currentPin.OwnerGameObject.transform.parent == null)
                {
                    GUILayout.Label("Tileset is loading...");
                }
                else if (pinIsValid && _currentPin != null)
                {
                    var tool = _currentPin.GetEditTool();
                    if (_currentPin.OwnerGameObject.transform.parent != null && tool != null)
                    {
                        if (tool is TilesetPinEditTool pinEditTool)
                        {
                            // Closing the zoom column and opening a new one gives the edit
                            // controls their own column. Begin and End calls stay balanced for the
                            // final EndVertical.
                            GUILayout.EndVertical();
                            GUILayout.BeginVertical();
                            GUILayout.Label($"Tileset Edit Step Size: {_guiEditInput:00.00}");
                            // The slider value is pushed into the tool's StepSize on every
                            // repaint, so the tool's step always matches the slider, from 0.01 to
                            // 99.
                            _guiEditInput = pinEditTool.StepSize = GUILayout.HorizontalSlider(_guiEditInput, 0.01f, 99);

                            GUILayout.BeginHorizontal();
                            if (GUILayout.Button("Set Rotation"))
                                _guiPosMode = false;
                            if (GUILayout.Button("Set Position"))
                                _guiPosMode = true;
                            GUILayout.EndHorizontal();

                            if (_guiPosMode)
                            {
                                GUILayout.BeginHorizontal();
                                if (GUILayout.Button("Z+ (North)"))
                                    pinEditTool.StepNorth();
                                if (GUILayout.Button("Z- (South)"))
                                    pinEditTool.StepSouth();
                                GUILayout.EndHorizontal();

                                GUILayout.BeginHorizontal();
                                if (GUILayout.Button("Y+ (Up)"))
                                    pinEditTool.StepUp();
                                if (GUILayout.Button("Y- (Down)"))
                                    pinEditTool.StepDown();
                                GUILayout.EndHorizontal();

                                GUILayout.BeginHorizontal();
                                if (GUILayout.Button("X+ (East)"))
                                    pinEditTool.StepEast();
                                if (GUILayout.Button("X- (West)"))
                                    pinEditTool.StepWest();
                                GUILayout.EndHorizontal();
                            }
                            else
                            {
                                GUILayout.BeginHorizontal();
                                if (GUILayout.Button("Roll Right"))
                                    pinEditTool.StepRollRight();
                                if (GUILayout.Button("Roll Left"))
                                    pinEditTool.StepRollLeft();
                                GUILayout.EndHorizontal();

                                GUILayout.BeginHorizontal();
                                if (GUILayout.Button("Yaw Right"))
                                    pinEditTool.StepYawRight();
                                if (GUILayout.Button("Yaw Left"))
                                    pinEditTool.StepYawLeft();
                                GUILayout.EndHorizontal();

                                GUILayout.BeginHorizontal();
                                if (GUILayout.Button("Pitch Up"))
                                    pinEditTool.StepPitchUp();
                                if (GUILayout.Button("Pitch Down"))
                                    pinEditTool.StepPitchDown();
                                GUILayout.EndHorizontal();
                            }

                            // Re-read from the pin metadata each frame, so the labels show steps
                            // just applied.
                            _guiTranslationOffset = _currentPin.PinMetadata.translationOffset;
                            _guiEulerOffset = _currentPin.PinMetadata.rotationOffsetEuler;

                            GUILayout.Label($"Translation Offset: {_guiTranslationOffset}");
                            GUILayout.Label($"Rotation Offset: {_guiEulerOffset}");

                            GUILayout.BeginHorizontal();
                            if (_guiSsMult <= 0)
                                _guiSsMult = _currentPin.PinMetadata.ssMult;
                            GUILayout.Label($"Set Screen Space Maximum to {_guiSsMult:00.00} (Current is {_currentPin.PinMetadata.ssMult:00.00})");
                            _guiSsMult = GUILayout.HorizontalSlider(_guiSsMult, 0, 99);
                            GUILayout.EndHorizontal();
                            if (GUILayout.Button("Update ScreenSpaceMax"))
                                pinEditTool.ChangeScreenSpaceMax(_guiSsMult);

                            if (GUILayout.Button("Save Metadata"))
                                pinEditTool.SaveMetaData();
                        }
                    }
                }

            GUILayout.EndVertical();
            
            GUILayout.EndHorizontal();
            
            GUILayout.EndArea();

            // Any control change, not only the list, re-resolves the selection by indexing a fresh
            // GetTilesetData list with the row. An index of -1, or one past a shorter list, throws
            // ArgumentOutOfRangeException; the catch absorbs it and _currentMetadata keeps its
            // previous value.
            if (GUI.changed)
            {
                try
                {
                    _currentMetadata = MonoBehaviourSingleton<TilesetPinManager>.Instance.GetTilesetData().ToList()[_guiGridId];

                    if(IsMetadataValid())
                        IsPinValid();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Replaces the names but keeps _guiGridId, so after a reload the selected row is whatever
        /// now sits at that index.
        /// </summary>
        void LoadTilesetNames()
        {
            _currentLayerNames = MonoBehaviourSingleton<TilesetPinManager>.Instance.GetTilesetData().Select(x => x.tilesetName).ToArray();
        }

        #endregion
    }
}
