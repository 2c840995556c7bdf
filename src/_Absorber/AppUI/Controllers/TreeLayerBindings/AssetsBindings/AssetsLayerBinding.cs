/*
 * Builds the Assets branch of a tree view: a header row with a delete-all button and one child
 * item binding per map locatable not tagged "camera". Initialization takes the MapLocatableManager
 * singleton, adds existing locatables without rebuilding the tree, then follows the manager's add
 * and remove events, which act only on networked blueprints and rebuild the tree on each add. The
 * dictionary keyed by locatable lets removals and Dispose find each child binding. Delete-all asks
 * for confirmation in a warning popup before telling the manager to destroy toolbox items.
 */
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Components.Layout.RowItem;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Popup;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Popup;
using UnityEngine.UIElements;
using ZLinq;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.AssetsBindings
{
	public class AssetsLayerBinding : PooledTreeLayerBindingBase<RowLabelItem<AssetsLayerBinding.AssetsLayerActions>>
	{
		#region Nested Types

		/// <summary>
		/// Action area with the single delete icon button and its localized tooltip; it does not
		/// grow.
		/// </summary>
		public class AssetsLayerActions : VisualElement
		{
			public readonly IconButton Delete = new();

			public AssetsLayerActions()
				=> this.FlexGrow(0).AddChildren(Delete.AddChild(new LocalizedTooltip { LocalizedText = Locale_MenuTitles.DeleteAssets }));
		}

		#endregion


		/// <summary>
		/// Maps each shown locatable to its child binding; a second add of the same locatable
		/// replaces the stored binding.
		/// </summary>
		private readonly Dictionary<UniversalMapLocatable, AssetsLayerItemBinding> _backingList = new();

		private MapLocatableManager _manager;


		public AssetsLayerBinding(TreeView view) : base(view) { }


		#region Lifecycle

		protected override void InitializeInternal()
		{
			base.InitializeInternal();

			Visuals.Description.FlexGrow(1f);
			Visuals.Description.LocalizedText = Locale_Labels.Assets;


			Visuals.MainContent.Delete.AddClass(Sprite_Actions_Context.Actions_contextDelete);


			// Without a built manager the layer keeps only its header and never subscribes, so
			// Dispose unsubscribes only from a manager taken here.
			if (!MonoBehaviourSingleton<MapLocatableManager>.IsBuilt) return;
			_manager = MapLocatableManager.Instance;

			// The startup list passes rebuild false and skips the networked-blueprint check that
			// the event path applies.
			foreach (var locatable in _manager.GetAllMapLocatables()
			                                  .AsValueEnumerable()) OnLocatableAdded(locatable, false);

			_manager.MapLocatableAddedEvent += OnLocatableAdded;
			_manager.MapLocatableRemovedEvent += OnLocatableRemoved;
			Visuals.MainContent.Delete.clicked += OnDestroyAllToolboxItems;
		}

		protected override void Bind() { }

		protected override void Unbind() { }

		/// <summary>
		/// Event path: non-networked locatables are ignored; the rest are added with a tree
		/// rebuild.
		/// </summary>
		private void OnLocatableAdded(UniversalMapLocatable locatable)
		{
			if (!locatable.baseBlueprint.IsNetworkedBlueprint) return;

			OnLocatableAdded(locatable, true);
		}

		private void OnLocatableAdded(UniversalMapLocatable locatable, bool rebuild)
		{
			// Skip over camera objects

			if (locatable.metadata.ContainsKey("tag"))
			{
				// A non-string tag becomes null, which does not match "camera", so that locatable
				// is shown.
				var tag = locatable.metadata["tag"] as string;

				// Check if the "tag" is in the camera scheme tag
				if (tag is "camera") return;
			}


			// Create the binding for the Prefab of the asset
			var binding = new AssetsLayerItemBinding(View, TreeTraversalTarget, locatable);
			// The dictionary keeps the binding so OnLocatableRemoved and Dispose can reach it.
			_backingList[locatable] = binding;

			AddChild(binding, rebuildTree: rebuild);
		}

		private void OnDestroyAllToolboxItems()
		{
			// The OK button runs PerformDestroyAllToolboxItems; nothing is destroyed unless OK is
			// chosen.
			new MessagePopup()
			   .SetContent(Locale_Messages.DeleteAssets)
			   .SetOkButton(Locale_Buttons.Delete)
			   .SetTitle(Locale_MenuTitles.DeleteAssets)
			   .PerformOnOk(PerformDestroyAllToolboxItems)
			   .SetCancelButton("Cancel", false)
			   .SetMessageType(PopupMessageType.Warning)

			   .Show();
		}

		/// <summary>
		/// Plays the click sound first, then asks the manager singleton to destroy all toolbox
		/// items.
		/// </summary>
		private static void PerformDestroyAllToolboxItems()
		{
			StaticAudioClipLookup.PlayClip(AudioClipType.Click);
			MapLocatableManager.Instance.DestroyAllToolBoxItems();
		}

		private void OnLocatableRemoved(UniversalMapLocatable locatable)
		{
			// Same networked filter as the add path, so non-networked removals leave the tree
			// unchanged.
			if (!locatable.baseBlueprint.IsNetworkedBlueprint) return;

			// Locatables never added, such as cameras, are not in the dictionary and are ignored.
			if (_backingList.Remove(locatable, out var binding)) RemoveChild(binding);
		}


		public override void Dispose()
		{
			base.Dispose();

			// Child bindings are disposed before the dictionary is cleared, so none is left
			// undisposed.
			foreach (var binding in _backingList.Values.AsValueEnumerable()) binding.Dispose();

			_backingList.Clear();

			// Unsubscribes only from a manager taken in InitializeInternal and only while that
			// singleton is still built.
			if (!MonoBehaviourSingleton<MapLocatableManager>.IsBuilt || _manager == null) return;

			_manager.MapLocatableAddedEvent -= OnLocatableAdded;
			_manager.MapLocatableRemovedEvent -= OnLocatableRemoved;
			Visuals.MainContent.Delete.clicked -= OnDestroyAllToolboxItems;
		}

		#endregion
	}
}
