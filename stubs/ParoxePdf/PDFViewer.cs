// Stand-in for Paroxe PDF Renderer's PDFViewer (PDF viewer plug-in): the viewer component, here only for its page fitting modes.
using UnityEngine;

namespace Paroxe.PdfRenderer
{
    public class PDFViewer : MonoBehaviour
    {
        public enum PageFittingType
        {
            ViewerWidth,
            ViewerHeight,
            WholePage,
            Zoom
        }
    }
}
