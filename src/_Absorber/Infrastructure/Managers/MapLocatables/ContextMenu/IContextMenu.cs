/*
 * Contract with two calls, one to show a menu and one to hide it.
 */
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.ContextMenu
{
    public interface IContextMenu
    {
        void ShowMenu();
        void HideMenu();
    }
}
