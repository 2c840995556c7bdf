/*
 * Builds a Devices header in the tree with one AssetsLayerItemBinding per UnityDevice from the
 * DeviceManager singleton. Existing devices are added at initialization through the same handler
 * the manager's add event uses, and the remove event takes children out again. Unlike the asset
 * and camera layers there is no filtering, and every add uses AddChild's default rebuild setting.
 * The dictionary keyed by device lets removal and Dispose find each binding.
 */
using System.Collections.Generic;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine.UIElements;
using ZLinq;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.AssetsBindings
{
	public class DeviceLayerBinding : PooledTreeLayerBindingBase<StyledLabelPlain>
	{
		private readonly Dictionary<UniversalMapLocatable, AssetsLayerItemBinding> _backingList = new();

		private DeviceManager _manager;


		public DeviceLayerBinding(TreeView view) : base(view) { }


		#region Lifecycle

		protected override void InitializeInternal()
		{
			base.InitializeInternal();

			Visuals.LocalizedText = Locale_Titles.Devices;

			// Without a built DeviceManager the layer shows only its header and never subscribes.
			if (!MonoBehaviourSingleton<DeviceManager>.IsBuilt) return;
			_manager = DeviceManager.Instance;

			// Existing devices go through the event handler, so each is added with the default
			// rebuild.
			foreach (var device in _manager.GetAllDevices()
			                               .AsValueEnumerable()) OnDeviceAdded(device);

			_manager.OnDeviceAdded += OnDeviceAdded;
			_manager.OnDeviceRemoved += OnDeviceRemoved;
		}

		protected override void Bind() { }

		protected override void Unbind() { }

		private void OnDeviceAdded(Infrastructure.Managers.MapLocatables.Devices.Unity.UnityDevice device)
		{
			// Create the binding for the Prefab of the asset
			var binding = new AssetsLayerItemBinding(View, TreeTraversalTarget, device);
			// The device is used as the UniversalMapLocatable key and owner; a repeated device
			// replaces its entry.
			_backingList[device] = binding;

			AddChild(binding);
		}

		private void OnDeviceRemoved(Infrastructure.Managers.MapLocatables.Devices.Unity.UnityDevice device)
		{
			// Devices that were never added are ignored.
			if (_backingList.Remove(device, out var binding)) RemoveChild(binding);
		}


		/// <summary>
		/// The null check stops a null _manager from being dereferenced when initialization
		/// returned early.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			// Child bindings are disposed before the dictionary is cleared.
			foreach (var binding in _backingList.Values.AsValueEnumerable()) binding.Dispose();

			_backingList.Clear();

			if (_manager == null) return;

			_manager.OnDeviceAdded -= OnDeviceAdded;
			_manager.OnDeviceRemoved -= OnDeviceRemoved;
		}

		#endregion
	}
}
