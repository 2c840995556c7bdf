/*
 * Declares the About menu's action set. It adds no members to the CalriNiaGUIActions it inherits.
 */
using CalriNia.ARES.GlobalGUI;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace CalriNia.ARES.Systems.AboutMenu
{
    public class AboutMenuActions : CalriNiaGUIActions
    {
    }
}
