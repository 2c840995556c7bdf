/*
 * A context option that deletes the map item it was opened on, then plays the delete sound and
 * moves UI selection to the active map.
 */
using JetBrains.Annotations;
using _Absorber.AppUI.ContextOption;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.AppUI.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.AppUI.Views;
using _Absorber.Core.Devices.Unity;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.Selection;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Signals;
using UnityEngine.EventSystems;

namespace _Absorber.AppUI.ContextOption {
	[UsedImplicitly]
	public class DeleteMapLocatableContextOption : MapLocatableContextOption {
		/// <summary>
		/// Not offered for Unity devices or for items built from a dynamic blueprint.
		/// </summary>
		public override bool IsValid => _context is not IUnityDevice && !_context.baseBlueprint.IsDynamicBlueprint;

		protected override void ActivateOptionInternal(bool state) {
			// Only a true activation deletes; false does nothing.
			if (state) {
				// The item is destroyed before focus moves, so the map becomes the selection after
				// the item is gone.
				MapLocatableManager.Instance.DestroyMapLocatable(_context);
				StaticAudioClipLookup.PlayClip(AudioClipType.Delete);
				// Focus moves to the map so no UI selection keeps pointing at the destroyed item.
				EventSystem.current.SetSelectedGameObject(ActiveMap.Current.gameObject);
			}
		}
	}
}
