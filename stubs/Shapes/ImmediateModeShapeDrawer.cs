// Stand-in for Shapes' ImmediateModeShapeDrawer (vector shape rendering library): a component that would draw shapes each camera render; nothing renders here.
using UnityEngine;

namespace Shapes
{
    [ExecuteAlways]
    public class ImmediateModeShapeDrawer : MonoBehaviour
    {
        public virtual void DrawShapes(Camera cam)
        {
        }
    }
}
