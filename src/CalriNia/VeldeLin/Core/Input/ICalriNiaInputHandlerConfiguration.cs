/*
 * Pairs the platforms that a set of input handlers targets with the GameObjects that hold those
 * handlers.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Utilities.PlatformUtils;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Input
{
    public interface ICalriNiaInputHandlerConfiguration
    {
        GUIPlatformParameters TargetPlatforms { get; }
        List<GameObject> InputHandlers { get; }
    }
}
