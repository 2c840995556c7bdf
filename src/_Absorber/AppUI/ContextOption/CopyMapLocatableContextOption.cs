/*
 * Copies the context locatable's save state to AbsClipboard. For a LocatableGrouping it also
 * copies the group save state; otherwise it clears any stored group state, so the clipboard never
 * pairs this copy with a group from an earlier one.
 */
using JetBrains.Annotations;
using _Absorber.Core.Devices.Unity;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Utility.Clipboard;

namespace _Absorber.AppUI.ContextOption {
	[UsedImplicitly]
	public class CopyMapLocatableContextOption : MapLocatableContextOption {
		/// <summary>
		/// Not offered for Unity devices or for locatables built from a dynamic blueprint.
		/// </summary>
		public override bool IsValid => _context is not IUnityDevice && !_context.baseBlueprint.IsDynamicBlueprint;

		protected override void ActivateOptionInternal(bool state) {
			MapLocatableSaveState saveState = _context.GetSaveState(false);
			if (_context is LocatableGrouping locatableGrouping) {
				AbsClipboard.SetData(locatableGrouping.GroupingBridge.GetGroupSaveState(false));
			} else {
				AbsClipboard.Clear<MapLocatableGroupSaveState>();
			}
			AbsClipboard.SetData(saveState);
		}
	}
}
