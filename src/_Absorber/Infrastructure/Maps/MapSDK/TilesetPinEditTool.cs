/*
 * A Unity component for adjusting a tileset pin's placement while the app runs. Init stores the
 * pin, finds the AbsorberMapPinBase above the pin's object, and picks the first service registered
 * under DataStoreDefinition, then starts a background wait that moves this tool onto the pin once
 * the pin base reports it is fully positioned. The step methods and setters read the pin's current
 * metadata, change one value and hand the result to MoveTileset. Saving and resetting are done by
 * the pin itself, while SaveMetaData_ServerOnly writes the metadata into the data store. Start
 * covers the case where Init was never called by searching parents for a pin and removing the
 * component if none exists.
 */
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.ModelTiles;
using _Absorber.Core.Maps.Pins.Abstract;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Extensions;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Services.DataStore;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using Unity.Netcode;
using UnityEngine;
using ZLinq;
using Logger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Maps.MapSDK
{
    [AbsLog]
    public class TilesetPinEditTool : SerializedMonoBehaviour
    {
        /// <summary>
        /// Odin's SerializedMonoBehaviour lets this interface-typed field be serialized and shown
        /// in the inspector, which plain Unity serialization would not.
        /// </summary>
        [SerializeField] private ITilesetPin _pin;
        private AbsorberMapPinBase _pinBase;
        /// <summary>
        /// Becomes true only after AwaitPinUpdate has copied the pin's position onto this tool.
        /// </summary>
        private bool _setup;
        private DataStoreService _dataStore;

        public void Init(ITilesetPin pin)
        {
            _pin = pin;
            // GetComponentInParent searches the pin's own object and then its ancestors; if
            // nothing is found, the pending wait ends at once and the tool is never positioned.
            _pinBase = pin.OwnerGameObject.GetComponentInParent<AbsorberMapPinBase>();
            // The as cast leaves _dataStore null when the first registered service is not a
            // DataStoreService, and SaveMetaData_ServerOnly checks for that case.
            _dataStore = ServiceLocator.GetByType<DataStoreDefinition>().FirstOrDefault() as DataStoreService;
            // Started without awaiting, so Init returns before the pin is positioned.
            AwaitPinUpdate().Forget();
        }

        private async UniTaskVoid AwaitPinUpdate()
        {
            // The condition also passes when the pin or its base is null so the wait cannot hang
            // forever; the check below then exits without moving. The destroy token ties the wait
            // to this component's lifetime.
            await UniTask.WaitUntil(() =>
                {
                    return _pin is null || _pinBase is null || _pinBase.HasBeenFullyPositioned;
                }, PlayerLoopTiming.Update, destroyCancellationToken);
            if (destroyCancellationToken.IsCancellationRequested || _pinBase is null || _pin is null)
            {
                return;
            }

            // Copies the local position rather than the world position, so the tool and the pin
            // object line up only when their parents share the same space.
            this.transform.localPosition = _pin.OwnerGameObject.transform.localPosition;

            _setup = true;
        }


        //debug tools
        public void Start()
        {
            // Covers the case where Init has not run: it looks for an ITilesetPin on this object
            // or on a parent.
            if (_pin is null)
            {
                _pin = GetComponentInParent<ITilesetPin>();
            }

            if (_pin is not null)
            {
                return;
            }

            // Only this component is destroyed, not its GameObject.
            Logger.Error(this, $"{nameof(TilesetPinEditTool)} added to gameObject without a Tilepin!");

            Destroy(this);
        }

        public void CenterMapToTool()
        {
            // The tool's world position is turned into latitude, longitude and altitude on the
            // current map, and the altitude is dropped when centering.
            var latLonAlt = ActiveMap.ActiveMap.Current.TransformWorldPointToLatLonAlt(this.transform.position);
            ActiveMap.ActiveMap.Current.CenterMap(latLonAlt.LatitudeInDegrees,
                latLonAlt.LongitudeInDegrees);
        }

        public void SetMapZoom(float zoom)
        {
            ActiveMap.ActiveMap.Current.SetZoomLevel(zoom);
        }

        /// <summary>
        /// The same value is used as the translation distance and as the Euler rotation increment.
        /// The 0 to 100 range applies only in the inspector, because the StepSize setter does not
        /// clamp. Example: with stepSize 2, StepNorth adds (0, 0, 2) to translationOffset.
        /// </summary>
        [Range(0, 100)] [SerializeField] private float stepSize = 1;

        public float StepSize
        {
            get => stepSize;
            set => stepSize = value;
        }

        /// <summary>
        /// Unity's +Z (forward) is used as north and +X (right) as east.
        /// </summary>
        public void StepNorth() => StepTranslation(Vector3.forward);

        public void StepSouth() => StepTranslation(Vector3.back);

        public void StepUp() => StepTranslation(Vector3.up);
        public void StepDown() => StepTranslation(Vector3.down);

        public void StepEast() => StepTranslation(Vector3.right);

        public void StepWest() => StepTranslation(Vector3.left);

        /// <summary>
        /// The scale falls back to the pin's current ModelScale.x and then to 1, and it is always
        /// applied uniformly. Example: with ModelScale (2, 3, 4) and no scale given, the tileset
        /// gets (2, 2, 2).
        /// </summary>
        public void SetData(Vector3 offset, float ssMult, Vector3? rotation = null, float? scale = null)
        {
            float uniformScale = scale ?? _pin?.PinMetadata.ModelScale.x ?? 1;
            _pin?.MoveTileset(offset, rotation, new Vector3(uniformScale, uniformScale, uniformScale), ssMult);
        }

        private void StepTranslation(Vector3 direction)
        {
            if (_pin is null)
            {
                return;
            }

            // The offset changes only in this local value; the pin sees it only through
            // MoveTileset. Rotation, scale and ssMult are passed as null.
            var offset = _pin.PinMetadata.translationOffset;
            offset += direction * stepSize;
            _pin.MoveTileset(offset, null, null, null);
        }


        /// <summary>
        /// Each rotation step adds plus or minus stepSize to one Euler component: X for pitch, Y
        /// for yaw and Z for roll.
        /// </summary>
        public void StepPitchDown() => StepRotation(Vector3.right);

        public void StepPitchUp() => StepRotation(Vector3.left);

        public void StepYawRight() => StepRotation(Vector3.up);

        public void StepYawLeft() => StepRotation(Vector3.down);

        public void StepRollRight() => StepRotation(Vector3.back);

        public void StepRollLeft() => StepRotation(Vector3.forward);

        private void StepRotation(Vector3 direction)
        {
            if (_pin is null)
            {
                return;
            }

            // The current translation offset is passed back unchanged with the new rotation, while
            // scale and ssMult are passed as null.
            var offset = _pin.PinMetadata.translationOffset;
            var rotation = _pin.PinMetadata.rotationOffsetEuler;
            rotation += direction * stepSize;
            _pin.MoveTileset(offset, rotation, null, null);
        }

        public void ChangeScreenSpaceMax(float ssMult)
        {
            // Negative multipliers are ignored but zero is accepted. Offset, rotation and scale
            // are resent unchanged.
            if (_pin is null || ssMult < 0)
                return;

            var offset = _pin.PinMetadata.translationOffset;
            var rotation = _pin.PinMetadata.rotationOffsetEuler;
            var scale = _pin.PinMetadata.ModelScale;
            _pin.MoveTileset(offset, rotation, scale, ssMult);
        }

        public void ChangeTilesetScale(float newScale)
        {
            // Zero and negative scales are rejected, unlike ChangeScreenSpaceMax, which accepts
            // zero. The current ssMult is kept.
            if (_pin is null || newScale <= 0)
                return;
            var offset = _pin.PinMetadata.translationOffset;
            var rotation = _pin.PinMetadata.rotationOffsetEuler;
            var ssMult = _pin.PinMetadata.ssMult;
            var scale = new Vector3(newScale, newScale, newScale);
            _pin.MoveTileset(offset, rotation, scale, ssMult);
        }

        public void SaveMetaData()
        {
            _pin?.SaveTilesetMetadata();
        }

        public void ResetMetaData()
        {
            _pin?.ResetTilesetMetadata();
        }

        internal void SaveMetaData_ServerOnly()
        {
            //this function will save the meta data to the data store, this ONLY works on the server, 

            if (!NetworkManager.Singleton.IsServer)
            {
                // A non-server caller gets a logged error and nothing is written.
                Logger.Error(this,"A non server user tried to save the tileset data!");
                return;
            }

            // If either the data store or the pin is missing, the method does nothing and logs
            // nothing.
            if (_dataStore is not null && _pin is not null)
            {
                _dataStore.AddItem<ModelTileMetaData>(_pin.PinMetadata.GetDataStoreItem());
            }
        }

        #region Logging

        static Logger Logger => _loggerLazy.Value;

        /// <summary>
        /// The logger is created only on first access.
        /// </summary>
        private static System.Lazy<Logger> _loggerLazy = new System.Lazy<Logger>(() => ZLog.GetLogger<TilesetPinEditTool>());

        #endregion

        /// <summary>
        /// invoked when the app goes into playmode, re initializes the loggers so that the class gets the updated settings,
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Static fields can keep an old logger between play sessions when the domain is not
            // reloaded. Replacing a Lazy that has already been used makes the next access build a
            // new logger.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<Logger>(() => ZLog.GetLogger<TilesetPinEditTool>());
            }
        }
    }
}
