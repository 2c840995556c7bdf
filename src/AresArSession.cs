using CalriNia.Isar.ARFoundation;
using UnityEngine;
using UtilityBox;

/// <summary>
/// The AR session object of the streaming set-up. It holds the QR code tracker manager that the
/// Isar QR and image trackers subscribe to.
/// </summary>
public class AresArSession : Singleton2<AresArSession>
{
    [SerializeField] private ARESQrCodeTrackerManager _qrCodeTrackerManager;

    public ARESQrCodeTrackerManager QrCodeTrackerManager
    {
        get
        {
            if (_qrCodeTrackerManager == null)
            {
                _qrCodeTrackerManager = GetComponentInChildren<ARESQrCodeTrackerManager>();
            }

            return _qrCodeTrackerManager;
        }
    }
}
