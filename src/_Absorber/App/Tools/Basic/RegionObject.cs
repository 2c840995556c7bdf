/*
 * RegionObject declares no members, so it behaves exactly like LineObject while being a separate
 * component type.
 */
using _Absorber.Core.Maps;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using CoordinateSharp;
using Cysharp.Threading.Tasks;
using Microsoft.Maps.Unity;
using Sirenix.OdinInspector;
using Google.Protobuf;
using UnityEngine;

namespace _Absorber.App.Tools.Basic
{
    public class RegionObject : LineObject
    {
        
    }
}
