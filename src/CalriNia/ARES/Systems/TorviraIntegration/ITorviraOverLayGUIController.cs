using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    /// <summary>
    /// GUI controller of the Torvira overlay window.
    /// </summary>
    public interface ITorviraOverLayGUIController : IGuiController
    {

    }
}
