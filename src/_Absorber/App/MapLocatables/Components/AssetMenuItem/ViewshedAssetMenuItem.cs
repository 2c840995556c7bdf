/*
 * A toggle menu entry that adds or removes a viewshed tool for its owning locatable through the
 * viewshed network manager. The toggle stays enabled while the owner already has a viewshed or the
 * manager can accept another one. Init subscribes to the manager's viewshed-count updates when an
 * instance exists, and KillableDestroy unsubscribes. Each update sends the enabled and text flags
 * and then the On/Off state.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.Render;
using Microsoft.Extensions.Logging;
using UnityEngine;

namespace _Absorber.App.MapLocatables.Components.AssetMenuItem
{
    [AbsLog]
    public class ViewshedAssetMenuItem : IAssetMenuItem, IKillableComponent
    {
        private UniversalMapLocatable _owner;

        /// <summary>
        /// Null until Init adds OnButtonPressed to it.
        /// </summary>
        public Action<bool> OnTogglePressed { get; private set; }
        /// <summary>
        /// May stay null; every invocation here goes through the null-conditional operator.
        /// </summary>
        public IAssetMenuItem.UpdateButtonEvent OnButtonUpdated { get; set; }
        public Sprite ItemSprite { get; private set; }
        public bool IsToggleEnabled
        {
            get
            {
                // Before Init there is no owner, so the entry reports enabled.
                if (_owner == null)
                {
                    return true;
                }
                
                // Here, unlike GetCurrentState, a manager instance is assumed to exist once an
                // owner is set.
                var hasTool = AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance.HasActiveViewshed(_owner);
                var canAddTool = AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance.CanAddViewshed();
                return hasTool || canAddTool;
            }
        }

        public bool GetCurrentState()
        {
            if (_owner == null || AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance == null)
            {
                return false;
            }

            return AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance.HasActiveViewshed(_owner);
        }

        public void Init(string itemName, Sprite sprite, UniversalMapLocatable owner)
        {
            _owner = owner;
            ItemSprite = sprite;
            ItemName = itemName;
            OnTogglePressed += OnButtonPressed;
            if (AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance != null)
            {
                var networkManager = AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance;
                networkManager.OnViewshedCountUpdated += OnViewshedCountUpdated;
            }
        }

        private void OnButtonPressed(bool state)
        {
            if (_owner == null)
            {
                return;
            }
            
            // A request acts only when it differs from the current state; pressing on while a tool
            // exists, or off while none exists, does nothing.
            if (AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance.HasActiveViewshed(_owner))
            {
                if (!state)
                {
                    AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance.RemoveViewshedTool(_owner);
                }
            }
            else
            {
                if (state)
                {
                    AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance.RegisterViewshedTool(_owner);
                }
            }
        }

        void IKillableComponent.KillableDestroy()
        {
            if (AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance != null)
            {
                var networkManager = AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance;
                networkManager.OnViewshedCountUpdated -= OnViewshedCountUpdated;
            }
        }

        private void OnViewshedCountUpdated()
        {
            if (_owner == null)
            {
                return;
            }

            var hasTool = AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance.HasActiveViewshed(_owner);
            var canAdd = AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance.CanAddViewshed();
            // If more can be added, or this owner already has one, SetEnabled and Text go out
            // together. If the limit is reached and the owner has none, only Text is sent, so
            // SetEnabled is left out.
            if (!canAdd)
            {
                if (hasTool)
                {
                    OnButtonUpdated?.Invoke(this, (IAssetMenuItem.ButtonUpdateValueType.SetEnabled | IAssetMenuItem.ButtonUpdateValueType.Text));
                }
                else
                {
                    OnButtonUpdated?.Invoke(this, IAssetMenuItem.ButtonUpdateValueType.Text);
                }
            }
            else
            {
                OnButtonUpdated?.Invoke(this, (IAssetMenuItem.ButtonUpdateValueType.SetEnabled | IAssetMenuItem.ButtonUpdateValueType.Text));
            }
            // A separate second event carries the On/Off state, always sent after the flags above.
            var value = hasTool ? IAssetMenuItem.ButtonUpdateValueType.On : IAssetMenuItem.ButtonUpdateValueType.Off;
            OnButtonUpdated?.Invoke(this, value);
        }

        /// <summary>
        /// Defaults to empty until Init sets it.
        /// </summary>
        public string ItemName { get; private set; } = string.Empty;
    }
}
