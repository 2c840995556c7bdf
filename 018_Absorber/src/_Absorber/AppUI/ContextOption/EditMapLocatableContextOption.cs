using JetBrains.Annotations;
using _Absorber.AppUI.Popups;
using _Absorber.AppUI.Popups.Editors;
using _Absorber.Core.MapLocatables.Primitives.Locatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Devices.Unity;
using _Absorber.Infrastructure.Drone;
using _Absorber.Infrastructure.Geometry.GeoSpatial;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.TilesetManager.Tileset;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Managers.Selection;
using _Absorber.Infrastructure.Utility.Clipboard;
using _Absorber.Infrastructure.Utility.Shapes.ScreenShapes.ScreenRectangle;
using Doozy.Runtime.Signals;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.HighDefinition;
using _Absorber.App.Utility;
using _Absorber.Core.Sensors.Eo.CameraInfo;
using _Absorber.Infrastructure.Drone.DroneController.Input;
using _Absorber.Infrastructure.Maps.ImageProjectionMap.VideoProjectionMap;
using _Absorber.Infrastructure.Maps.Projectors.ProjectorBufferManager.Buffer;
using _Absorber.Infrastructure.Maps.Projectors.ProjectorBufferManager.Buffer.Assets;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.Settings.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Settings.UserSettings;
using _Absorber.Infrastructure.Signals;
using _Absorber.Infrastructure.Utility.Math;
using _Absorber.Core.Controller.MapLocatableController;
using _Absorber.Core.Devices.Unity;
using _Absorber.Infrastructure.Devices.Aircraft;
using _Absorber.Infrastructure.Devices.Aircraft.Api;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Geometry.Lines;
using _Absorber.Infrastructure.MapLocatables.LocatableCamera;
using _Absorber.Infrastructure.MapLocatables.LocatableRf;
using _Absorber.Infrastructure.Managers.SaveAndLoad.LiveFakeSave;
using _Absorber.Infrastructure.Managers.SaveAndLoad.Serializable.Base;
using _Absorber.Infrastructure.Managers.Selection.SelectionBoundingBox.Visualization;
using _Absorber.Infrastructure.Maps.TilesetManager;
using _Absorber.Infrastructure.Sensors.Eo.RtspPlayer;
using _Absorber.Infrastructure.Utility.Toasts;
using _Absorber.Infrastructure.Utility.Toasts.Enum;
using Microsoft.Maps;
using Microsoft.Maps.Unity.Interfaces.MapLocation;

namespace _Absorber.AppUI.ContextOption {
	[UsedImplicitly]
	public class EditMapLocatableContextOption : MapLocatableContextOption {
		/// <summary>
		/// Hidden for Unity devices and dynamic blueprints; delete and copy use the same rule.
		/// </summary>
		public override bool IsValid => _context is not IUnityDevice && !_context.baseBlueprint.IsDynamicBlueprint;

		protected override void ActivateOptionInternal(bool state) {
			// The editor popup receives the context through the signal, and the state argument is
			// ignored, so every activation opens it.
			Signal.Send(StreamId.Popup.MapLocatableEditor, _context);
		}
	}
}
