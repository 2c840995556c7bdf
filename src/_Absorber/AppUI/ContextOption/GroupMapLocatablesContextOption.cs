/*
 * Groups the selected UniversalMapLocatables through LocatableGroupingManager, ignoring other
 * selected items.
 */
using System.Linq;
using JetBrains.Annotations;
using _Absorber.Core.Managers.Selection;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Selection;

namespace _Absorber.AppUI.ContextOption {
	[UsedImplicitly]
	public class GroupMapLocatablesContextOption : MapLocatableContextOption {
		/// <summary>
		/// At least two selected locatables are needed. For example, a selection of three items
		/// with two locatables qualifies.
		/// </summary>
		public override bool IsValid => SelectionManager.Instance.GetAllSelectedItems().Count(x => x is UniversalMapLocatable) > 1;

		protected override void ActivateOptionInternal(bool state) {
			// This query is lazy and is evaluated only when CreateNewGroup enumerates it.
			var selectedLocatables = SelectionManager.Instance.GetAllSelectedItems().Where(x => x is UniversalMapLocatable).Select(x => x as UniversalMapLocatable);
			LocatableGroupingManager.Instance.CreateNewGroup(selectedLocatables);
		}
	}
}
