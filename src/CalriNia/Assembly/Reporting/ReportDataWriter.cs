/*
 * Builds the report PDF in two steps. CreateNewPdfDocument prepares a wrapper with a 16 pt
 * sans-serif font and a header image. WriteReportData then lays out the title, user and machine
 * details, results and a work-time table from top to bottom. Vertical layout uses one running
 * value in centimetres below the top margin, one line per centimetre. It is post-incremented after
 * each line, and WriteTrainingName advances it by ref. The caller still has to call Save on the
 * returned wrapper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using CalriNia.Assembly.Reporting.PdfUtils;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using Sirenix.Utilities;
using Point = CalriNia.Assembly.Reporting.PdfUtils.Point;

namespace CalriNia.Assembly.Reporting
{
    public static class ReportDataWriter
    {
        #region Data

        private const string HEADER_IMAGE_STREAMING_PATH = "Assembly/Calrinia_Space_Logo_Color.png";

        #endregion

        public static PdfSharpWrapper CreateNewPdfDocument(string path)
        {
            // Registers the code-page encodings provider for the whole process; this runs again
            // each time a document is created.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // The wrapper draws this image on every page it adds, including pages added by table
            // page breaks.
            var headerImagePath = System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, HEADER_IMAGE_STREAMING_PATH);
            var font = new PdfSharp.Drawing.XFont(System.Drawing.FontFamily.GenericSansSerif.Name, 16, PdfSharp.Drawing.XFontStyleEx.Regular);
            return new PdfSharpWrapper(path, font, headerImagePath);
        }

        public static void WriteReportData(ReportData reportData, PdfSharpWrapper pdfWrapper)
        {
            double positionYCm = 0;

            pdfWrapper.AddTextCenter("CALRINIA ASSEMBLY EXTENSION REPORT:", positionYCm++, 16);
            WriteTrainingName(reportData, pdfWrapper, ref positionYCm);

            // The first two detail rows are remembered so that the right-aligned date and time at
            // the right margin share them. With a short training name these rows land at 4 cm and
            // 5 cm.
            double userInfoPosY = positionYCm++;
            double deviceInfoPosY = positionYCm++;
            
            pdfWrapper.AddTextLeft($"User Name: {reportData.UserName}", new Point(0, userInfoPosY), 12);
            pdfWrapper.AddTextLeft($"Display Name: {reportData.DisplayName}", new Point(0, deviceInfoPosY), 12);
            pdfWrapper.AddTextLeft($"Computer Name: {reportData.ComputerName}", new Point(0, positionYCm++), 12);
            // Quarter-centimetre gap between the groups of lines.
            positionYCm += 0.25;
            
            // In a custom format, "/" becomes the current culture's date separator, "hh" is a
            // 12-hour clock and "tt" is the culture's AM/PM designator.
            var date = DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.CurrentCulture);
            var time = DateTime.Now.ToString("hh:mm:ss tt", CultureInfo.CurrentCulture);
            
            pdfWrapper.AddTextRight($"Date: {date}", new Point(0, userInfoPosY), 12);
            pdfWrapper.AddTextRight($"Time: {time}", new Point(0, deviceInfoPosY), 12);
            pdfWrapper.AddTextLeft($"Result: {reportData.Result}", new Point(0, positionYCm++), 12);
            pdfWrapper.AddTextLeft($"Total Work Time: {reportData.TotalWorkTime}", new Point(0, positionYCm++), 12);
            pdfWrapper.AddTextLeft($"Difficulty: {reportData.Difficulty}", new Point(0, positionYCm++), 12);
            positionYCm += 0.25;
            pdfWrapper.AddTextLeft($"Immersive Mode: {reportData.ImmersiveMode}", new Point(0, positionYCm++), 12);
            
            // No recorded devices (a null or empty list) give an empty string. Two entries A and B
            // are joined as "A B".
            var devicesText = string.Join(" ", reportData.Devices ?? Array.Empty<string>());
            pdfWrapper.AddTextLeft($"Devices: {devicesText}", new Point(0, positionYCm++), 12);
            positionYCm += 0.25;

            {
                pdfWrapper.AddTextLeft("Table 1 - Work Times", new Point(0, positionYCm++), 12);

                // The header row fixes the column count at three, which matches the three cells
                // each ReportWorkTimeEntry.ToArray returns.
                var table = new List<string[]> { new[] { "Part Name", "Start Time", "Work Time" }};
                // Set before the table is drawn so that the cells use 8 pt; earlier text calls had
                // set 12 pt.
                pdfWrapper.SetFontSize(8);
                // Each WorkTimes entry is cast to ReportWorkTimeEntry, so any other element type
                // fails here.
                table.AddRange(reportData.WorkTimes.Convert(entry => ((ReportWorkTimeEntry)entry).ToArray()));
                
                // Height equals the row count, so each row is 1 cm tall, matching the 1 cm per
                // line used when the table is split across pages.
                pdfWrapper.DrawTableWithPageBreak(
                    initialPosX: 0,
                    initialPosY: positionYCm,
                    width: 15.7,
                    height: table.Count,
                    xbrush: PdfSharp.Drawing.XBrushes.LightGray,
                    contents: table);
            }
        }

        /// <summary>
        /// SplitText returns true only when the name is at least 40 characters long. An
        /// 85-character name gives chunks of 40, 40 and 5, drawn on three lines, and the position
        /// then advances by 4. A shorter name is drawn on one line and the position advances by 3.
        /// </summary>
        private static void WriteTrainingName(ReportData reportData, PdfSharpWrapper pdfWrapper, ref double positionYCm)
        {
            const int MAX_CHARACTERS_PER_LINE = 40;
            
            if (PdfSharpWrapper.SplitText(out var chunks, reportData.TrainingName, MAX_CHARACTERS_PER_LINE))
            {
                foreach (var chunk in chunks)
                {
                    pdfWrapper.AddTextCenter(chunk, positionYCm, 16);
                    positionYCm++;
                }
            }
            else
            {
                pdfWrapper.AddTextCenter(reportData.TrainingName, positionYCm++, 16);
                positionYCm++;
            }
            positionYCm++;
        }
    }
}
