/*
 * A factory component that gives a map locatable a test menu item named "Flip Flop" with the
 * configured icon. The item is registered on the locatable before Init runs. The nested item flips
 * a boolean each time the owner's properties are updated and reports that boolean as its state.
 * Pressing its toggle only writes a log line.
 */
using System;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;

namespace _Absorber.App.MapLocatables.Components.AssetMenuItem
{
    [CreateAssetMenu(fileName = "TestAssetMenuItem", menuName = "ScriptableObjects/Factory/Menus/Items/TestAssetMenuItem")]
    public class TestAssetMenuItemComponent : MapLocatableComponent
    {
        [SerializeField] private Sprite icon;
        
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            var comp = new TestAssetMenuItem();
            // The item is registered while ItemName is still empty and ItemSprite is still null.
            // Init fills them in right after.
            mapLocatable.RegisterMapLocatableComponent(comp);

            comp.Init("Flip Flop", icon, mapLocatable);
        }
        
        public class TestAssetMenuItem : IAssetMenuItem, IKillableComponent
        {
            private UniversalMapLocatable _owner;
            /// <summary>
            /// The setter is private, but Init can still add to the delegate from inside the class.
            /// </summary>
            public Action<bool> OnTogglePressed { get; private set; }
            public IAssetMenuItem.UpdateButtonEvent OnButtonUpdated { get; set; }
            public string ItemName { get; private set; } = "";
            public Sprite ItemSprite { get; private set; }
            
            public bool IsToggleEnabled { get; } = true;
        
            private bool _flipFlop = false;


            
            public void Init(string itemName, Sprite sprite, UniversalMapLocatable owner)
            {
                ItemName = itemName;
                ItemSprite = sprite;
                _owner = owner;
                OnTogglePressed += OnToggle;
                // Every properties update flips _flipFlop. The reported state is therefore the
                // parity of the number of updates since Init: for example, three updates give
                // true.
                _owner.LocatableProperties.OnPropertiesUpdated += OnUpdateToggle;
            }

            private void OnUpdateToggle()
            {
                _flipFlop = !_flipFlop;
            }

            private void OnToggle(bool action)
            {
                // This only logs. It changes neither _flipFlop nor the button, and it does not
                // raise OnButtonUpdated.
                Debug.Log($"{_owner} toggled to state {action}");
            }

            public bool GetCurrentState()
            {
                return _flipFlop;
            }
        }
    }
}
