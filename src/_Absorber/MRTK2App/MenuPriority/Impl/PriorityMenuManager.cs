/*
 * Keeps an ordered stack of priority menus in a linked list, filled by register and unregister UI
 * events that are subscribed in Awake and removed in OnDestroy. AlwaysOnTopPriorityMenu instances
 * sit at the front and every other menu is inserted just after them. After each change, every menu
 * is passed its list index so it can reposition itself.
 */
using System.Collections.Generic;
using System.Linq;
using _Absorber.App.MenuPriority.Abstract;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Singleton;
using Sirenix.OdinInspector;
using UnityEngine.Events;

namespace _Absorber.MRTK2App.MenuPriority.Impl
{
    public class PriorityMenuManager : SerializedMonoBehaviour
    {
        private readonly LinkedList<IPriorityMenu> _priorityMenus = new();

        private List<IPriorityMenu> Menus => _priorityMenus.ToList();

        private void Awake()
        {
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.SubscribeToEvent(EventUIType.PriorityMenuRegisterEvent, RegisterMenu);
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.SubscribeToEvent(EventUIType.PriorityMenuUnregisterEvent, UnregisterMenu);
        }

        private void OnDestroy()
        {
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.UnsubscribeToEvent(EventUIType.PriorityMenuRegisterEvent, RegisterMenu);
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.UnsubscribeToEvent(EventUIType.PriorityMenuUnregisterEvent, UnregisterMenu);
        }

        private void RegisterMenu(AbsorberUIEventData data)
        {
            if (data.Data is not IPriorityMenu menu) return;
            // Duplicate registrations are ignored, so a menu appears once and keeps its current
            // slot.
            if (_priorityMenus.Contains(menu)) return;

            if (menu is AlwaysOnTopPriorityMenu)
                _priorityMenus.AddFirst(menu);
            else
                // sandwich
                AddFirstAfterAlwaysOnTop(menu);

            UpdateMenusPositions();
        }

        private void UnregisterMenu(AbsorberUIEventData data)
        {
            if (data.Data is not IPriorityMenu menu) return;

            // The menu's solver is reset before it is removed, and the menus that remain then
            // receive shifted indices from UpdateMenusPositions.
            menu.ResetSolver();
            _priorityMenus.Remove(menu);

            UpdateMenusPositions();
        }

        private void AddFirstAfterAlwaysOnTop(IPriorityMenu menu)
        {
            if (_priorityMenus.Count <= 0)
            {
                _priorityMenus.AddFirst(menu);
                return;
            }

            // The loop runs one step past the end so that ElementAtOrDefault yields null there.
            // Example: [Top, B] plus C stops at B and gives [Top, C, B]; [Top] plus C reaches the
            // null at index 1 and appends, giving [Top, C].
            for (var i = 0; i < _priorityMenus.Count + 1; i++)
            {
                var node = _priorityMenus.ElementAtOrDefault(i);

                if (node is AlwaysOnTopPriorityMenu) continue;

                // end node
                if (node == null)
                {
                    _priorityMenus.AddLast(menu);
                    return;
                }

                _priorityMenus.AddBefore(_priorityMenus.Find(node), menu);
                return;
            }
        }

        private void UpdateMenusPositions()
        {
            // Each menu's index is its distance from the front, so index 0 is the most recently
            // registered always-on-top menu when one exists.
            for (var i = 0; i < _priorityMenus.Count; i++)
            {
                var menu = _priorityMenus.ElementAt(i);
                if (menu != null)
                    menu.UpdatePosition(i);
            }
        }
    }
}
