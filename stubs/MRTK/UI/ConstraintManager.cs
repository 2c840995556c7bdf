// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ConstraintManager: the component that holds a manipulated object's transform constraints (no member is called).
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class ConstraintManager : MonoBehaviour
    {
    }
}
