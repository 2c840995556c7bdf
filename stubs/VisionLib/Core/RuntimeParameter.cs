// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.RuntimeParameter (model tracking SDK): a named tracker parameter; values are kept here since no tracker receives them.
using System.Globalization;
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core
{
    public class RuntimeParameter : MonoBehaviour
    {
        public string parameterName;

        public string Value { get; private set; }

        public void SetValue(string value) => Value = value;

        public void SetValue(bool value) => Value = value ? "true" : "false";

        public void SetValue(int value) => Value = value.ToString(CultureInfo.InvariantCulture);

        public void SetValue(float value) => Value = value.ToString(CultureInfo.InvariantCulture);
    }
}
