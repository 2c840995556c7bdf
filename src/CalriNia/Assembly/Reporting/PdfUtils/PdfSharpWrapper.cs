using System.Collections.Generic;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using UnityEngine;

// ReSharper disable ArrangeAccessorOwnerBody

namespace CalriNia.Assembly.Reporting.PdfUtils
{
    /// <summary>
    /// Makes it easy to generate pdf files if you use it panel by panel.
    /// 1. Use the constructor to create a new pdf. File is created in constructor and opened in Save();
    /// 2. Use AddText to add a text and DrawTable to add the corresponging table.
    /// 3. Panels are added in order that you call the functions, function should guarantee that page does not overflow
    /// 4. You can reuse this class to create new pdf during the program
    /// IMPORTANT: All positions are based on users point of view. That means if you say that you want to put something on (0.0) then it appears at top left. Its not at the bottom left.
    /// </summary>
    public class PdfSharpWrapper
    {
        #region Boundaries

        private double _topMarginUnits;
        private double _leftMarginUnits;
        private double _rightMarginUnits;
        private double _bottomMarginUnits;
        private double _unitsInCm;

        #endregion

        #region Library data structures

        private PdfDocument _document;
        private PdfPage _page;
        private XGraphics _gfx;
        private XFont _font;
        private string _fontFamily;
        private XFontStyleEx _fontStyle;
        private XPen _pen;

        #endregion

        private readonly string _outputPath;

        private readonly string _headerImagePath;

        /// <summary>
        /// Creates an document which can be filled by adding text and tables.
        /// </summary>
        /// <param name="argOutputpath">The path to where the pdf should be stored.</param>
        /// <param name="font">The font that should be used for the text.</param>
        /// <param name="headerImagePath">The path to the image that should be rendered into the upper left corner.</param>
        /// <param name="argAddMarginGuides">To debug, can do - can be removed if you want. Just adds the points of top left corner and the boundaries so that you can see if everything fits.</param>
        public PdfSharpWrapper(string argOutputpath, XFont font, string headerImagePath, bool argAddMarginGuides = false)
        {
            this._outputPath = argOutputpath;
            this._document = new PdfDocument();
            this._headerImagePath = headerImagePath;

            // The first page must exist before the margins below are set, because they read its
            // width and height.
            SetupNewPageAndGfx();
            // One centimetre in points is 72 / 2.54 ≈ 28.35; every cm value passed in is scaled by
            // it.
            this._unitsInCm = XUnit.FromCentimeter(1.0).Point;
            this._font = font;
            this._fontFamily = font.FontFamily.Name;
            this._fontStyle = font.Style;
            this._pen = new XPen(XColors.Black, 0.5);

            _topMarginUnits = 2.5 * _unitsInCm;
            _leftMarginUnits = 3 * _unitsInCm;
            // Right and bottom margins are positions measured from the left and top edges. On
            // Letter (612 × 792 points) they are about 527 and 721 points, which leaves about 15.6
            // cm of width.
            _rightMarginUnits = _page.Width - 3 * _unitsInCm;
            _bottomMarginUnits = _page.Height - 2.5 * _unitsInCm;

            if (argAddMarginGuides)
            {
                _gfx.DrawString("+", _font, XBrushes.Black, _rightMarginUnits, _topMarginUnits);
                _gfx.DrawString("+", _font, XBrushes.Black, _leftMarginUnits, _topMarginUnits);

                _gfx.DrawString("+", _font, XBrushes.Black, _rightMarginUnits, _bottomMarginUnits);
                _gfx.DrawString("+", _font, XBrushes.Black, _leftMarginUnits, _bottomMarginUnits);
            }
        }

        /// <summary>
        /// Draws a table that has a page break, if the content overflows the page
        /// </summary>
        public void DrawTableWithPageBreak(double initialPosX, double initialPosY, double width, double height, XBrush xbrush, List<string[]> contents = null)
        {
            if (contents == null) return;

            double initialPosY_unit = _topMarginUnits + initialPosY * _unitsInCm;
            double availableSpace = _bottomMarginUnits - initialPosY_unit;

            // Rows are taken as 1 cm high, so height must equal contents.Count. A table starting
            // at Y 12 cm has about 721.1 − 411.1 ≈ 310 points left, which fits 10 rows; the
            // remaining rows go onto a new page.
            if (height * _unitsInCm > availableSpace)
            {
                var lineWidth = 1 * _unitsInCm;
                int numLinesAvailable = (int)(availableSpace / lineWidth);
                if (numLinesAvailable <= 0)
                {
                    SetupNewPageAndGfx();
                    DrawTableWithPageBreak(initialPosX, 0, width, height, xbrush, contents);
                    return;
                }
                var firstPageTable = contents.GetRange(0, numLinesAvailable);
                DrawTable(initialPosX, initialPosY, width, numLinesAvailable, xbrush, firstPageTable);

                SetupNewPageAndGfx();

                // The first row is treated as the header and repeated on the next page. The call
                // recurses at Y 0 until the rest fits; a fresh page holds 22 rows.
                var header = contents[0];
                var secondPageTable = new List<string[]> { header };
                secondPageTable.AddRange(contents.GetRange(numLinesAvailable, contents.Count - numLinesAvailable));
                DrawTableWithPageBreak(initialPosX, 0, width, secondPageTable.Count, xbrush, secondPageTable);
            }
            else
            {
                DrawTable(initialPosX, initialPosY, width, height, xbrush, contents);
            }
        }

        /// <summary>
        /// Draws a table at a position and contents in a matrix: List< < x >> etc. if contents is not empty. Also renders rectangle around.
        /// </summary>
        public void DrawTable(double initialPosX, double initialPosY, double width, double height, XBrush xbrush, List<string[]> contents = null)
        {
            if (contents == null) return;

            // This only fills the background; the grid lines are drawn by the loops below.
            DrawSquare(new Point(initialPosX, initialPosY), width, height, xbrush);
            // The first row sets the column count; contents needs at least one row, or indexing
            // throws.
            int numColumns = contents[0].Length;
            int numRows = contents.Count;
            // Row height and column width are in cm; for example, 15.7 cm over 3 columns gives
            // about 5.23 cm per column.
            double vlines_ydiff = height / numRows;
            double hlines_xdiff = width / numColumns;

            //Draw Table
            Point from = new Point(initialPosX, initialPosY); //start
            Point to = new Point(initialPosX + width, initialPosY); //end
            // Using <= adds the closing bottom line; the column loop likewise closes the right
            // edge.
            for (int i = 0; i <= numRows; i++)
            {
                DrawLine(from, to);
                from.Y += vlines_ydiff;
                to.Y += vlines_ydiff;
            }
            from = new Point(initialPosX, initialPosY); //start
            to = new Point(initialPosX, initialPosY + height); //end
            for (int i = 0; i <= numColumns; i++)
            {
                DrawLine(from, to);
                from.X += hlines_xdiff;
                to.X += hlines_xdiff;
            }

            //Fill
            from = new Point(initialPosX, initialPosY);
            double hlines_xdiff_unit = hlines_xdiff * _unitsInCm;
            double vlines_ydiff_unit = vlines_ydiff * _unitsInCm;
            foreach (var row in contents)
            {
                foreach (var item in row)
                {
                    // Cell text over 27 characters is split into 27-character chunks. They are
                    // drawn 10 points apart, starting 10 points above the cell centre, so at most
                    // three lines sit in a 1 cm row.
                    var stringAsChunks = SplitText(out var chunks, item, 27);
                    double posX = _leftMarginUnits + from.X * _unitsInCm;
                    double posY = _topMarginUnits + from.Y * _unitsInCm;
                    if (stringAsChunks)
                    {
                        posY -= 10;
                        for (int i = 0; i < chunks.Length; i++)
                        {
                            // Drawing stops after the third line, which always gets "..."
                            // appended, even when no chunks follow.
                            bool isLinesExceeding = (i + 1) == 3;
                            string chunkToDraw = chunks[i] + (isLinesExceeding ? "..." : string.Empty);
                            _gfx.DrawString(
                                text: chunkToDraw,
                                font: _font,
                                brush: XBrushes.Black,
                                layoutRectangle: new XRect(posX, posY, hlines_xdiff_unit, vlines_ydiff_unit),
                                format: XStringFormats.Center);
                            posY += 10;

                            if (isLinesExceeding)
                                break;
                        }
                    }
                    else
                    {
                        _gfx.DrawString(
                            text: item,
                            font: _font,
                            brush: XBrushes.Black,
                            layoutRectangle: new XRect(posX, posY, hlines_xdiff_unit, vlines_ydiff_unit),
                            format: XStringFormats.Center);
                    }

                    from.X += hlines_xdiff;
                }

                from.X = initialPosX;
                from.Y += vlines_ydiff;
            }
        }

        /// <summary>
        /// Saves the pdf, opens it if you like (default is true).
        /// </summary>
        public void Save(bool argShowAfterSaving = true)
        {
            _document.Save(_outputPath);
            if (argShowAfterSaving)
                System.Diagnostics.Process.Start(_outputPath);
        }

        public void AddTextLeft(string text, Point xyStartingPosition, int size = 12)
        {
            double x = _leftMarginUnits + xyStartingPosition.X * _unitsInCm;
            double y = _topMarginUnits + xyStartingPosition.Y * _unitsInCm;
            // Near puts the start of the text at x, whereas AddTextRight uses Far so its text ends
            // at x.
            var format = new XStringFormat {Alignment = XStringAlignment.Near};
            SetFontSize(size);
            _gfx.DrawString(text, _font, XBrushes.Black, x, y, format);
        }

        public void AddTextRight(string text, Point xyStartingPosition, int size = 12)
        {
            // X is added to the right margin, so a positive X goes past it; the report always
            // passes 0.
            double x = _rightMarginUnits + xyStartingPosition.X * _unitsInCm;
            double y = _topMarginUnits + xyStartingPosition.Y * _unitsInCm;
            var format = new XStringFormat {Alignment = XStringAlignment.Far};
            SetFontSize(size);
            _gfx.DrawString(text, _font, XBrushes.Black, x, y, format);
        }

        /// <summary>
        /// Centered on left and right boundaries
        /// </summary>
        /// <param name="text">Displayed text</param>
        /// <param name="positionY">position of text</param>
        public void AddTextCenter(string text, double positionY, int size = 12)
        {
            // This is the horizontal centre between the margins; only Y comes from the caller.
            double x = _leftMarginUnits + (_rightMarginUnits - _leftMarginUnits) / 2;
            double y = _topMarginUnits + positionY * _unitsInCm;
            var format = new XStringFormat {Alignment = XStringAlignment.Center};
            SetFontSize(size);
            _gfx.DrawString(text, _font, XBrushes.Black, x, y, format);
        }

        /// <summary>
        /// The new size stays for all later text and table cells until changed again. A new font is
        /// built only when the size differs.
        /// </summary>
        public void SetFontSize(double size)
        {
            if (_font.Size.Equals(size)) return;

            _font = new XFont(_fontFamily, size, _fontStyle);
        }
        
        /// <summary>
        /// If text exceeds certain size split it into chunks.
        /// </summary>
        /// <returns>true if the original string could be split, otherwise false</returns>
        public static bool SplitText(out string[] chunks, string originalString, int chunkSize)
        {
            // Null or empty text, or text shorter than chunkSize, returns false with null chunks.
            // Text exactly chunkSize long returns true with one chunk. 61 characters with size 27
            // give 27, 27 and 7.
            if (string.IsNullOrEmpty(originalString) || chunkSize > originalString.Length)
            {
                chunks = null;
                return false;
            }
            
            int lineCount = originalString.Length / chunkSize;
            int remainingCharacters = originalString.Length % chunkSize;
    
            chunks = new string[lineCount + (remainingCharacters > 0 ? 1 : 0)];
    
            for (int i = 0; i < lineCount; i++)
            {
                chunks[i] = originalString.Substring(i * chunkSize, chunkSize);
            }
    
            if (remainingCharacters > 0)
            {
                chunks[lineCount] = originalString.Substring(lineCount * chunkSize);
            }
            return true;
        }

        /// <summary>
        /// Every new page is Letter size and gets the header image, and all later drawing goes to
        /// it.
        /// </summary>
        private void SetupNewPageAndGfx()
        {
            _page = _document.AddPage();
            _page.Size = PdfSharp.PageSize.Letter;
            _gfx = XGraphics.FromPdfPage(_page);
            if (_headerImagePath != null)
            {
                DrawImage(_headerImagePath, new Point(0.1, 0.1), 0.1);
            }
        }

        #region Private Functions - DO NOT USE

        private void DrawImage(string imagePath, Point position, double sizeRatio)
        {
            var image = XImage.FromFile(imagePath);
            if (image != null)
            {
                double x = position.X * _unitsInCm;
                double y = position.Y * _unitsInCm;
                // The image is drawn at its pixel size times sizeRatio, in points: 1000 px at 0.1
                // gives 100 points.
                double scaledWidth = System.Math.Round(image.PixelWidth * sizeRatio);
                double scaledHeight = System.Math.Round(image.PixelHeight * sizeRatio);
                _gfx.DrawImage(image, x, y, scaledWidth, scaledHeight);
            }
        }

        private void DrawSquare(Point xyStartingPosition, double width, double height, XBrush xbrush)
        {
            double x = _leftMarginUnits + xyStartingPosition.X * _unitsInCm;
            double y = _topMarginUnits + xyStartingPosition.Y * _unitsInCm;
            double width_u = width * _unitsInCm;
            double height_u = height * _unitsInCm;
            _gfx.DrawRectangle(xbrush, new XRect(x, y, width_u, height_u));
        }

        private void DrawLine(Point fromXyPosition, Point toXyPosition)
        {
            double fromXPosition = _leftMarginUnits + fromXyPosition.X * _unitsInCm;
            double fromYPosition = _topMarginUnits + fromXyPosition.Y * _unitsInCm;
            double toXPosition = _leftMarginUnits + toXyPosition.X * _unitsInCm;
            double toYPosition = _topMarginUnits + toXyPosition.Y * _unitsInCm;
            _gfx.DrawLine(_pen, fromXPosition, fromYPosition, toXPosition, toYPosition);
        }

        #endregion
    }
}
