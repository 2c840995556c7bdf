/*
 * Editor-creatable asset that stores a serialized list of colors in its Map field.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.Infrastructure.Utility.ColorMaps
{
    [CreateAssetMenu(fileName = "ColorMap", menuName = "ScriptableObjects/Colors/ColorMap")]
    public class ColorMap : SerializedScriptableObject
    {
        public List<Color> Map;
    }
}
