/*
 * Singleton asset that owns the single InputMapping and the four wrappers built on it, and decides
 * which maps are enabled. Each Set...ActionState call records the wanted state in _mapState but
 * applies it only while no global lock is set. Locking disables the camera, world map and
 * locatables maps, and unlocking replays the recorded states. The asset also converts the mouse
 * position through raycastData and raycasts the current active map with the result.
 */
using _Absorber.Core.Utility.MathUtils;
using UnityEngine.InputSystem;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using UnityEngine;

using static _Absorber.Infrastructure.Maps.Extensions.ActiveMapExtensions;

namespace _Absorber.Infrastructure.InputManager.ActionMaps
{
	[AbsLog]
	public class ActionMapContainer : ScriptableObjectSingleton<ActionMapContainer>
	{
		[SerializeField] private CanvasToTextureRaycasterData raycastData;
		
		private InputMapping     _controller;
		private MapState         _mapState;
		private bool             _isLocked;

		public CameraActionMap      Camera        { get; private set; }
		public WorldMapActionMap    WorldMap      { get; private set; }
		public LocatablesActionMap  Locatables    { get; private set; }
		public ActionStackActionMap ActionStack   { get; private set; }

		public override void OnEnable()
		{
			base.OnEnable();

			// An existing mapping is reused. OnDisable sets it to null, so the next OnEnable
			// builds a new mapping and rebinds new wrappers to it.
			_controller ??= new InputMapping();
			_controller.Enable();
			
			Camera = new          CameraActionMap(_controller);
			WorldMap=new(_controller);
			Locatables=new(_controller);
			ActionStack=new(_controller);

			// Locatables starts disabled to match LocatablesState being false, so a later unlock
			// replays the same state. ActionStack is not covered by MapState or the lock.
			Locatables.DisableMap();
			_mapState = new MapState()
			{
				CameraState        = true,
				WorldMapState      = true,
				LocatablesState    = false
			};
		}

		public override void OnDisable()
		{
			base.OnDisable();
            
			_controller?.Disable();
			_controller = null;
		}

		public void SetWorldMapActionState(bool enabled)
		{
			// While locked, the map stays disabled, but the wanted state is still stored below so
			// that unlocking can apply it.
			if(!_isLocked)
				if (enabled) WorldMap.EnableMap(); else WorldMap.DisableMap();

			_mapState.WorldMapState = enabled;
		}
		
		public void SetCameraActionState(bool enabled)
		{
			if (!_isLocked)
				if (enabled) Camera.EnableMap(); else Camera.DisableMap();

			_mapState.CameraState = enabled;
		}
		
		public void SetLocatableActionState(bool enabled)
		{
			if (!_isLocked)
				if (enabled) Locatables.EnableMap(); else Locatables.DisableMap();

			_mapState.LocatablesState = enabled;
		}

		public void SetGlobalLockState(bool isLocked)
		{
			_isLocked=isLocked;
			
			// _isLocked is already false here, so the replay really toggles the maps. For example,
			// lock, then call SetCameraActionState(false), then unlock: the camera stays disabled
			// because CameraState is false.
			if (!isLocked)
			{
				SetCameraActionState(_mapState.CameraState);
				SetLocatableActionState(_mapState.LocatablesState);
				SetWorldMapActionState(_mapState.WorldMapState);
			}
			else
			{
				Locatables.DisableMap();
				Camera.DisableMap();
				WorldMap.DisableMap();
			}
		}
		
		public Vector2? GetMousePointerScreenLocation()
		{
			if(Mouse.current==null) return null;
			var screenPointer= Mouse.current.position.ReadValue();
			
			var transformedRenderPoint=raycastData.TransformScreenPointToRenderPoint(screenPointer);

			return transformedRenderPoint;
		}
		
		public MapRaycastResult? GetMousePointerLocation()
		{
			// Returns null when there is no mouse. Otherwise it raycasts the converted render
			// point against ActiveMap.Current.
			if(GetMousePointerScreenLocation() is not { } point)return null;
			var target= ActiveMap.Current.RaycastMapFromCanvasPoint(point);

			return target;
		}

		private record struct MapState(bool CameraState, bool WorldMapState, bool LocatablesState);
	}
}
