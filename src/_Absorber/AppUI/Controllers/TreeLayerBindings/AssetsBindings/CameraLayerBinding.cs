/*
 * Builds the Cameras branch of a tree view: a header with a delete-all button and one
 * AssetsLayerItemBinding per locatable tagged "camera". Initialization fills from the manager's
 * camera-tag query without rebuilding, then follows add and remove events; an add must be
 * networked and carry a metadata "tag" equal to "camera", and each one rebuilds the tree. A
 * dictionary tracks bindings for removal and disposal. Delete-all confirms in a warning popup,
 * then destroys by tag.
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
	public class CameraLayerBinding : PooledTreeLayerBindingBase<RowLabelItem<CameraLayerBinding.CameraLayerActions>>
	{
		#region Nested Types

		/// <summary>
		/// Action area with one delete icon button and its localized tooltip; it does not grow.
		/// </summary>
		public class CameraLayerActions : VisualElement
		{
			public readonly IconButton Delete = new();

			public CameraLayerActions()
				=> this.FlexGrow(0).AddChildren(Delete.AddChild(new LocalizedTooltip { LocalizedText = Locale_MenuTitles.DeleteCameras }));
		}

		#endregion


		/// <summary>
		/// Maps each camera locatable to its child binding; a second add of the same locatable
		/// replaces the entry.
		/// </summary>
		private readonly Dictionary<UniversalMapLocatable, AssetsLayerItemBinding> _backingList = new();

		private MapLocatableManager _manager;


		public CameraLayerBinding(TreeView view) : base(view) { }


		#region Lifecycle

		protected override void InitializeInternal()
		{
			base.InitializeInternal();

			Visuals.Description.FlexGrow(1f);
			Visuals.Description.LocalizedText = Locale_Labels.Cameras;

			Visuals.MainContent.Delete.AddClass(Sprite_Actions_Context.Actions_contextDelete);


			// Without a built manager the layer stays empty and unsubscribed; Dispose unsubscribes
			// only from a manager taken here.
			if (!MonoBehaviourSingleton<MapLocatableManager>.IsBuilt) return;
			_manager = MapLocatableManager.Instance;

			// The startup list comes from the tag query and skips the networked check used by the
			// event path.
			foreach (var locatable in _manager.GetMapLocatablesByTag("camera")
			                                  .AsValueEnumerable()) OnLocatableAdded(locatable, false);

			_manager.MapLocatableAddedEvent += OnLocatableAdded;
			_manager.MapLocatableRemovedEvent += OnLocatableRemoved;
			Visuals.MainContent.Delete.clicked += OnDestroyAllCameras;
		}

		protected override void Bind() { }

		protected override void Unbind() { }

		private void OnLocatableAdded(UniversalMapLocatable locatable)
		{
			// Non-networked locatables are ignored before the tag is read.
			if (!locatable.baseBlueprint.IsNetworkedBlueprint) return;

			// Skip over non-camera related objects
			if (!locatable.metadata.ContainsKey("tag")) return;

			// A non-string tag becomes null and fails the comparison below.
			var tag = locatable.metadata["tag"] as string;

			// Check if the "tag" is in the camera scheme tag
			if (tag != "camera") return;

			// Example: a tag of "Camera" fails, because the string comparison is ordinal and
			// case-sensitive; only "camera" passes.
			OnLocatableAdded(locatable, true);
		}

		/// <summary>
		/// Shared by both paths with no filtering; callers decide what to add.
		/// </summary>
		private void OnLocatableAdded(UniversalMapLocatable locatable, bool rebuild)
		{
			var binding = new AssetsLayerItemBinding(View, TreeTraversalTarget, locatable);
			_backingList[locatable] = binding;

			AddChild(binding, rebuildTree: rebuild);
		}

		private void OnDestroyAllCameras()
		{
			new MessagePopup()
			   .SetContent(Locale_Messages.DeleteCameras)
			   .SetOkButton(Locale_Buttons.Delete)
			   .SetTitle(Locale_MenuTitles.DeleteCameras)
			   .PerformOnOk(PerformDestroyAllCameras)
			   .SetCancelButton("Cancel", false)
			   .SetMessageType(PopupMessageType.Warning)

			   .Show();
		}

		private static void PerformDestroyAllCameras()
		{
			// If the manager is gone by the time OK is pressed, nothing happens and no sound
			// plays.
			if (!MonoBehaviourSingleton<MapLocatableManager>.IsBuilt) return;

			StaticAudioClipLookup.PlayClip(AudioClipType.Click);
			// Destroys every locatable whose "tag" metadata is "camera"; the remove events then
			// take the rows out.
			MapLocatableManager.Instance.DestroyByTag("tag", "camera");
		}

		private void OnLocatableRemoved(UniversalMapLocatable locatable)
		{
			// No networked check here; any locatable in the dictionary is removed.
			if (_backingList.Remove(locatable, out var binding)) RemoveChild(binding);
		}


		public override void Dispose()
		{
			base.Dispose();

			// Child bindings are disposed before the dictionary is cleared.
			foreach (var binding in _backingList.Values.AsValueEnumerable()) binding.Dispose();

			_backingList.Clear();

			// Unsubscribes only from a manager taken in InitializeInternal and only while that
			// singleton is still built.
			if (!MonoBehaviourSingleton<MapLocatableManager>.IsBuilt || _manager == null) return;

			_manager.MapLocatableAddedEvent -= OnLocatableAdded;
			_manager.MapLocatableRemovedEvent -= OnLocatableRemoved;
			Visuals.MainContent.Delete.clicked -= OnDestroyAllCameras;
		}

		#endregion
	}
}
