/*
 * Base component exposing a settable flag that marks scrolling as blocked.
 */
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.MapSDK.MapController.Abstract
{
    public abstract class MapScrollControllerBase : MonoBehaviour
    {
        public bool ScrollingBlocked { get; set; }
    }
}
