// Stand-in for Paroxe PDF Renderer's PDFLibrary (PDF viewer plug-in): the last error of a document operation.
namespace Paroxe.PdfRenderer
{
    public static class PDFLibrary
    {
        public enum ErrorCode
        {
            ErrSuccess,
            ErrUnknown,
            ErrFile,
            ErrFormat,
            ErrPassword,
            ErrSecurity,
            ErrPage
        }

        [System.ThreadStatic] private static ErrorCode _lastError;

        public static ErrorCode GetLastError() => _lastError;

        internal static void SetLastError(ErrorCode error) => _lastError = error;
    }
}
