/*
 * Keeps a boolean toggle in step with the on/off status of one named render layer in
 * RenderLayerManager, in both directions. Bind reads the current status into the toggle, then
 * listens for manager changes and for toggle changes. User toggles are sent through
 * SetLayerStatus_ServerRPC. Manager updates are written back without notification, so they do not
 * echo as new requests.
 */
using System;
using _Absorber.AppUI.Utility;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.Network.Render;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers._Abstract
{
    public abstract class LayerRowItemController<T> : IUlinkController where T : VisualElement, INotifyValueChanged<bool>
    {
        protected T Root;
        private RenderLayerManager _manager;
        protected abstract string LayerName { get; }
        
        public bool RuntimeOnly { get; }

        public void OnSerialize(VisualElement element)
        {
            Root = element.Q<T>();
            if (Root == null)
            {
                throw new MissingVisualElement("Root visual element was missing a CheckBoxIconListViewElement");
            }
        }

        public virtual void Bind()
        {
            // Outside play mode a missing manager is tolerated and Bind leaves the toggle unbound;
            // in play mode it throws.
            if (!AbsorberNetworkSingleton<RenderLayerManager>.Initialized)
            {
                if (Application.isPlaying)
                    throw new NullReferenceException($"{nameof(RenderLayerManager)} was not initialized!");

                return;
            }
            
            _manager = AbsorberNetworkSingleton<RenderLayerManager>.Instance;
            
            _manager.LayerChanged += ManagerOnLayerChanged;
            
            var status = _manager.GetLayerStatus(LayerName);
            // The value is set without notify before the callback is registered, so the initial
            // status is not sent back to the manager.
            Root.SetValueWithoutNotify(status);
            
            Root.RegisterValueChangedCallback(OnLayerToggleStateChanged);
        }

        public virtual void Unbind()
        {
            if (_manager != null)
            {
                _manager.LayerChanged -= ManagerOnLayerChanged;
            }
            
            Root.UnregisterValueChangedCallback(OnLayerToggleStateChanged);
        }

        private void OnLayerToggleStateChanged(ChangeEvent<bool> state)
        {
            // An empty LayerName means toggling sends nothing.
            if (string.IsNullOrEmpty(LayerName)) return;
            
            _manager.SetLayerStatus_ServerRPC(LayerName, state.newValue);
        }

        private void ManagerOnLayerChanged((string sensor, bool status) data)
        {
            if (data.sensor != LayerName)
                return;
            
            Root.SetValueWithoutNotify(data.status);
        }
    }
}
