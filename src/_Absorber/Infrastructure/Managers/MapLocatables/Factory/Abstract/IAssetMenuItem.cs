/*
 * Describes a toggleable menu entry with a name and sprite, set up for an owning locatable, which
 * reports its changes to listeners through OnButtonUpdated. As a killable component it drops those
 * listeners when destroyed.
 */
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Doozy.Runtime.UIManager.Components;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract
{
    public interface IAssetMenuItem : IKillableComponent
    {
        /// <summary>
        /// These are flags, so one update can name several changes at once; for example, Text |
        /// Sprite is 0x30.
        /// </summary>
        [System.Flags]
        public enum ButtonUpdateValueType
        {
            On = 0x01,
            Off = 0x02,
            SetEnabled = 0x04,
            SetDisabled = 0x08,
            Text = 0x10,
            Sprite = 0x20
        }

        public delegate void UpdateButtonEvent(IAssetMenuItem item, ButtonUpdateValueType valueType);
        System.Action<bool> OnTogglePressed { get; }
        UpdateButtonEvent OnButtonUpdated { get; set; }
        string ItemName { get; }
        Sprite ItemSprite { get; }
        bool GetCurrentState();
        bool IsToggleEnabled { get; }
        void Init(string itemName ,Sprite sprite, UniversalMapLocatable owner);

        /// <summary>
        /// This default implementation sets OnButtonUpdated to null, detaching every listener,
        /// unless an implementing type supplies its own KillableDestroy.
        /// </summary>
        void IKillableComponent.KillableDestroy()
        {
            OnButtonUpdated = null;
        }

    }
}
