/*
 * A MonoBehaviour with no members, adding no behaviour of its own.
 */
using UnityEngine;

namespace CalriNia.Assembly.ToolTips
{
    public class ToolTipTarget : MonoBehaviour
    {
    }
}
