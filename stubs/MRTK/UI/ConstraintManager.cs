// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ConstraintManager: the component that collects the transform constraints of a
// manipulated object; here a plain component that callers add and remove.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class ConstraintManager : MonoBehaviour
    {
    }
}
