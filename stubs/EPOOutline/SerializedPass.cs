// Stand-in for EPOOutline's SerializedPass (outline rendering plug-in): a fill pass with a shader and its colour/float properties.
using System.Collections.Generic;
using UnityEngine;

namespace EPOOutline
{
    /// <summary>
    /// Keeps shader properties in plain in-memory dictionaries, and a name never set reads back as
    /// a clear colour or zero.
    /// </summary>
    [System.Serializable]
    public class SerializedPass
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Shader Shader { get; set; }

        public void SetColor(string propertyName, Color value) => _colors[propertyName] = value;

        public Color GetColor(string propertyName) => _colors.TryGetValue(propertyName, out var value) ? value : Color.clear;

        public void SetFloat(string propertyName, float value) => _floats[propertyName] = value;

        public float GetFloat(string propertyName) => _floats.TryGetValue(propertyName, out var value) ? value : 0f;
    }
}
