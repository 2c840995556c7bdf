// Stand-in for the QR scanner plug-in's Releases.QRPositioningPage (the scan-to-position UI page): a scene component with no UI.
using UnityEngine;

namespace Releases
{
    public class QRPositioningPage : MonoBehaviour
    {
    }
}
