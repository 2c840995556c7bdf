/*
 * Declares InvertSelectionMode with no base class and no members.
 */
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.HierarchyService;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace CalriNia.Services.SelectionService
{
    public class InvertSelectionMode
    {

    }
}
