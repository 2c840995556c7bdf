// Stand-in for the QR scanner plug-in's Releases.QRScannerController (device camera QR scanning): a scene component; no camera, nothing is scanned.
using UnityEngine;

namespace Releases
{
    public class QRScannerController : MonoBehaviour
    {
    }
}
