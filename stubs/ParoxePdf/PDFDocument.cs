// Stand-in for Paroxe PDF Renderer's PDFDocument (PDF viewer plug-in): opens a PDF file with PDFsharp for its page count and page sizes.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Pdf.IO;
using UnityEngine;

namespace Paroxe.PdfRenderer
{
    public class PDFDocument : IDisposable
    {
        private readonly List<Vector2> _pageSizes = new List<Vector2>();

        public PDFDocument(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    PDFLibrary.SetLastError(PDFLibrary.ErrorCode.ErrFile);
                    return;
                }
                using var document = PdfReader.Open(filePath, PdfDocumentOpenMode.InformationOnly);
                foreach (var page in document.Pages)
                    _pageSizes.Add(new Vector2((float)page.Width.Point, (float)page.Height.Point));
                IsValid = true;
                PDFLibrary.SetLastError(PDFLibrary.ErrorCode.ErrSuccess);
            }
            catch (Exception e) when (e is PdfReaderException || e is InvalidOperationException || e is IOException)
            {
                PDFLibrary.SetLastError(e is IOException ? PDFLibrary.ErrorCode.ErrFile : PDFLibrary.ErrorCode.ErrFormat);
            }
        }

        public bool IsValid { get; }

        public PDFRenderer Renderer { get; } = new PDFRenderer();

        public int GetPageCount() => _pageSizes.Count;

        public Vector2 GetPageSize(int pageIndex) => _pageSizes[pageIndex];

        public PDFPage GetPage(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= _pageSizes.Count)
            {
                PDFLibrary.SetLastError(PDFLibrary.ErrorCode.ErrPage);
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            }
            return new PDFPage(this, pageIndex, _pageSizes[pageIndex]);
        }

        /// <summary>
        /// The body is empty in this stub, as PDFsharp's document is already closed after
        /// construction; the plug-in's PDFDocument releases its native PDFium document here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
