// Stand-in for MRTK2's EnumFlagsAttribute (namespace Microsoft.MixedReality.Toolkit): an inspector hint to edit an enum as flags; no behaviour.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit
{
    public sealed class EnumFlagsAttribute : PropertyAttribute
    {
    }
}
