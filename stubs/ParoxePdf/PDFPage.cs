// Stand-in for Paroxe PDF Renderer's PDFPage (PDF viewer plug-in): one page of a document, with its size in points.
using UnityEngine;

namespace Paroxe.PdfRenderer
{
    public class PDFPage
    {
        internal PDFPage(PDFDocument document, int pageIndex, Vector2 size)
        {
            Document = document;
            PageIndex = pageIndex;
            Size = size;
        }

        public PDFDocument Document { get; }
        public int PageIndex { get; }
        public Vector2 Size { get; }

        public Vector2 GetPageSize() => Size;
    }
}
