/*
 * Keeps opened menus in a linked list, newest first, and gives each one a priority offset. The
 * front menu sits at _order[0] on layer 0, and each later menu sits a layer further back in z.
 * When a registered menu raises Opened, it goes to the front and the list is laid out again. When
 * it raises Closed, every later menu shifts into the slot of the one before it and the closed menu
 * is dropped. UI events for priority menus, the keyboard and map editing re-run the layout, and
 * some of them push the whole stack one layer back.
 */
using System.Collections.Generic;
using _Absorber.App.Components.Virtual.Keyboard;
using _Absorber.Core.Events.AbsorberUI;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.MRTK2App.MenuPriority
{
    public class MenuController : SerializedMonoBehaviour
    {
        [SerializeField] private List<MenuPriorityHandler> menus;
        
        private int _menuCount;

        /// <summary>
        /// Holds a single entry, so _orderLength is 1 and count % _orderLength is always 0: every
        /// menu after the first moves one layer back.
        /// </summary>
        private readonly Vector2[] _order = new[]
            { new Vector2(0, 0) };
        private readonly LinkedList<MenuPriorityHandler> _menusOrder = new();

        /// <summary>
        /// World z distance between layers; layer 2 gives z 0.5.
        /// </summary>
        private const float PriorityLayerStepZ = 0.25f;
        /// <summary>
        /// Set from _order in Awake; used as the divisor of the modulo in UpdateAfterAdding.
        /// </summary>
        private int _orderLength;

        private void Awake()
        {
            _orderLength = _order.Length;
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// `as` yields null for any other payload, and RegisterMenu ignores null.
        /// </summary>
        private void OnMenuRegister(AbsorberUIEventData data)
        {
            var menu = data.Data as MenuPriorityHandler;
        
            RegisterMenu(menu);
        }
        private void OnMenuUnregister(AbsorberUIEventData data)
        {
            var menu = data.Data as MenuPriorityHandler;
        
            UnregisterMenu(menu);
        }
        
        /// <summary>
        /// Re-runs the layout only when the event carries no data; OnPriorityMenuOpened below acts
        /// only when it does.
        /// </summary>
        private void OnPriorityMenuClosed(AbsorberUIEventData data)
        {
            if(data.Data != null)
            {
                return;
            }
        
            UpdateAfterAdding();
        }
        
        private void OnPriorityMenuOpened(AbsorberUIEventData data)
        {
            if(data.Data == null)
            {
                return;
            }
            
            UpdateAfterAdding(1, true);
        
        }
        
        private void OnKeyboardOpened(AbsorberUIEventData data)
        {
            if(data.Data is KeyboardLayouts layout)
            {
                if(layout == KeyboardLayouts.Full || layout == KeyboardLayouts.Small)
                {
                    //Hack to make this happen instantly so that it looks better on opening keyboard
                    UpdateAfterAdding(1, true);
                }
            }
        }
        
        private void OnKeyboardClosed(AbsorberUIEventData data)
        {
                    UpdateAfterAdding();
        }

        private void OnMapEditToggle(AbsorberUIEventData data)
        {
            if(data.Data is bool isEditing)
            {
                if(isEditing)
                {
                    UpdateAfterAdding(1, true);
                }
                else
                {
                    UpdateAfterAdding();
                }
            }
        }

        private void RegisterMenu(MenuPriorityHandler menu)
        {
            if(menu == null)
            {
                return;
            }
            
            menu.Opened += MenuOnOpened;
            menu.Closed += MenuOnClosed;
        }
    
        private void UnregisterMenu(MenuPriorityHandler menu)
        {
            if(menu == null)
            {
                return;
            }
            
            menu.Opened -= MenuOnOpened;
            menu.Closed -= MenuOnClosed;
        }
        
        private void MenuOnOpened(MenuPriorityHandler menu)
        {
            if(menu == null)
            {
                return;
            }
            // AddFirst does not look for an existing entry, so a menu that opens twice without
            // closing is listed twice.
            _menusOrder.AddFirst(menu);
            UpdateAfterAdding();
        }
        
        private void MenuOnClosed(MenuPriorityHandler menu)
        {
            if(menu == null)
            {
                return;
            }

            UpdateAfterRemoval(menu);
        }
    
        private void UpdateAfterAdding(int layer = 0, bool setFirst = false)
        {
            var node = _menusOrder.First;
            if(!(node is null))
            {
                // The front menu always takes _order[0] on layer 0 here; when setFirst is true,
                // the loop below overrides it.
                node.Value.SetPriorityPosition(GetPriorityPosition(_order[0], 0));
            }

            var first = node;
            //First is in different position
            var count = 1;
            while (!(node is null))
            {
                // With layer 1 and setFirst, the front menu goes to z 0.25, the second to z 0.5
                // and the third to z 0.75, so the whole stack sits one layer back.
                if(layer > 0 & setFirst)
                {
                    first.Value.SetPriorityPosition(GetPriorityPosition(Vector3.zero, layer));
                    setFirst = false;
                }

                node = node.Next;

                if(node is null)
                {
                    break;
                }
                
                count++;
                // Example starting from layer 0: the second menu reaches count 2, layer 1, z 0.25;
                // the third reaches layer 2, z 0.5.
                if(count % _orderLength == 0)
                {
                    layer++;
                }

                Vector3 pos = GetPriorityPosition(_order[count % _orderLength], layer);

                node.Value.SetPriorityPosition(pos);
            }
        }
        
        private void UpdateAfterRemoval(MenuPriorityHandler startingMenu)
        {
            // Find returns the first node holding the menu; if that node is the tail, it is
            // removed and no other menu moves.
            var startNode = _menusOrder.Find(startingMenu);
            //Last one, just remove
            if(startNode is not null && startNode.Next is null)
            {
                _menusOrder.Remove(startNode);
                return;
            }

            if (startNode is null || startNode.Value == null)
            {
                return;
            }

            LinkedListNode<MenuPriorityHandler> removed = startNode;
            // Subtracting SolverOffset undoes what SetPriorityPosition added, which recovers the
            // slot that was passed in.
            Vector3 current = startNode.Value.Position - startNode.Value.SolverOffset;
            Vector3 next = Vector3.zero;
            // Each node takes the slot held by the node before it, and the closed node first keeps
            // its own. Example: A at 0, B at 0.25 and C at 0.5 with A closed end with B at 0 and C
            // at 0.25, and then A is removed.
            while (!(startNode is null))
            {
                if(startNode.Next is null)
                {
                    startNode.Value.SetPriorityPosition(current);
                    break;
                }
                
                next = current;
                current = startNode.Value.Position - startNode.Value.SolverOffset;
                startNode.Value.SetPriorityPosition(next);
                
                startNode = startNode.Next;
            }

            if(removed is not null)
            {
                _menusOrder.Remove(removed);
            }
        }

        private Vector3 GetPriorityPosition(Vector2 location, float layer)
        {
            return new Vector3(location.x, location.y, PriorityLayerStepZ * layer);
        }
    }
}
