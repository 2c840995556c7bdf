/*
 * Writes a locatable's altitude, in whole metres, into a child TextMeshPro every frame. The
 * locatable is the assigned targetScript when it implements IMapLocatable, otherwise the nearest
 * one in the parents. The altitude comes from the LocationMapService singleton.
 */
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.Utility
{
    /// <summary>
    /// Super rudimentary way to show the device's altitude to the user without having to make hud
    /// changes.
    /// </summary>
    public class SetTooltipToAlt : MonoBehaviour
    {
        private TextMeshPro  _tip;
        private IMapLocatable _device;

        [SerializeField]
        private MonoBehaviour targetScript;

        private void Awake()
        {
            _tip = GetComponentInChildren<TextMeshPro>();
            // A targetScript that does not implement IMapLocatable is ignored in favour of the
            // parent search, which may also yield null.
            _device = (targetScript is IMapLocatable mapLocatable)
                          ? mapLocatable
                          : GetComponentInParent<IMapLocatable>();
        }

        private void Update()
        {
            // Nothing is written while the locatable or its Owner is missing, so the label keeps
            // its last text.
            if (_device == null || _device.Owner == null)
                return;

            MonoBehaviourSingleton<LocationMapService>.Instance
                .GetMapCoords(_device,
                              out _,
                              out _,
                              out _,
                              out double alt
                             );

            // The "0" format rounds to a whole number, so an altitude of 12.6 shows as "13m".
            _tip.text
                = alt.ToString("0") + "m";
        }
    }
}
