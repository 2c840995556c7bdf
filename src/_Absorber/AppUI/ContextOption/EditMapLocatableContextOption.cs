/*
 * Opens the locatable editor popup by sending a signal on StreamId.Popup.MapLocatableEditor, with
 * the context locatable as its payload. The popup is reached only through that stream, and this
 * option does no editing itself.
 */
using JetBrains.Annotations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Managers.Selection;
using _Absorber.Infrastructure.Utility.Clipboard;
using Doozy.Runtime.Signals;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.HighDefinition;
using _Absorber.App.Utility;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Core.Devices.Unity;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.MapLocatables.LocatableCamera;
using Microsoft.Maps;

namespace _Absorber.AppUI.ContextOption {
	[UsedImplicitly]
	public class EditMapLocatableContextOption : MapLocatableContextOption {
		/// <summary>
		/// This uses the same rule as the copy option: Unity devices and locatables from a dynamic
		/// blueprint are excluded.
		/// </summary>
		public override bool IsValid => _context is not IUnityDevice && !_context.baseBlueprint.IsDynamicBlueprint;

		protected override void ActivateOptionInternal(bool state) {
			// The bool state is not used; each activation sends the signal.
			Signal.Send(StreamId.Popup.MapLocatableEditor, _context);
		}
	}
}
