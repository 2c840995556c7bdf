// Stand-in for Microsoft.MixedReality.QR.QRCodeWatcherAccessStatus: whether the app may watch for QR codes.
namespace Microsoft.MixedReality.QR
{
    public enum QRCodeWatcherAccessStatus
    {
        DeniedBySystem = 0,
        NotDeclaredByApp = 1,
        DeniedByUser = 2,
        UserPromptRequired = 3,
        Allowed = 4,
    }
}
