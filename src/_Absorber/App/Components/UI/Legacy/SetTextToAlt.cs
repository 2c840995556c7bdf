/*
 * Every frame writes a locatable's relative altitude to the attached TextMeshPro with one decimal
 * and an "m" suffix, e.g. 12.34 shows "12.3m".
 */
using Microsoft.MixedReality.Toolkit.UI;
using System;
using TMPro;
using UnityEngine;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Maps.Locations;

namespace _Absorber.App.Components.UI.Legacy
{
    [Obsolete]
    public class SetTextToAlt : MonoBehaviour
    {
        private TextMeshPro _textMesh;
        [SerializeField] private MonoBehaviour targetScript;
        private IMapLocatable device;
        private void Awake()
        {
            _textMesh = GetComponent<TextMeshPro>();
            // The serialized script is used only if it implements IMapLocatable; otherwise the
            // nearest IMapLocatable on this object or its parents is taken.
            if (targetScript != null && targetScript is IMapLocatable data)
            {
                device = data;
            }
            else
            {
                device = GetComponentInParent<IMapLocatable>();
            }
        }

        private void Update()
        {
            _textMesh.text = device.MapCoords.RelativeAltitude.ToString("0.0") + "m";
        }
    }
}
