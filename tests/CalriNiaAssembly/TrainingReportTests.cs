using System;
using System.IO;
using CalriNia.Assembly.Reporting;
using PdfSharp.Fonts;
using PdfSharp.Pdf.IO;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// 004's PDF training report, written as ReportGenerator writes it when a training completes (ReportDataWriter over
    /// PdfSharpWrapper, PDFsharp from NuGet). The writer names its font by System.Drawing's generic sans-serif family, which
    /// off Windows needs System.Drawing's Unix support (switched on in the test project, over libgdiplus); PDFsharp finds no
    /// platform fonts off Windows, so the host gives it PDFsharp's own fail-safe font resolver, as a player there would.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class TrainingReportTests
    {
        /// <summary>What the report needs beside the code and the header logo the player ships in StreamingAssets: PDFsharp's fail-safe
        /// font resolver (PDFsharp finds no platform fonts off Windows; the player sets it).</summary>
        internal static void ReportAssets() => GlobalFontSettings.FontResolver ??= new PdfSharp.Snippets.Font.FailsafeFontResolver();

        [Fact]
        public void Report_ForACompletedTraining_IsAPdfWithOnePageOfWorkTimes()
        {
            ReportAssets();
            var path = Path.Combine(Path.GetTempPath(), "Report_Pump" + Guid.NewGuid().ToString("N") + ".pdf");

            var data = new ReportData
            {
                TrainingName = "Pump", UserName = "anna", DisplayName = "Anna", ComputerName = Environment.MachineName,
                Result = "Success", TotalWorkTime = "4.050 sec.", ImmersiveMode = "AR", Difficulty = "Easy",
                WorkTimes = new[] { new ReportWorkTimeEntry { PartName = "Bracket", StartTime = "1:00:00 PM", WorkTime = "4.050 sec." } }
            };
            data.AddDevice("HoloLens_2");
            try
            {
                var wrapper = ReportDataWriter.CreateNewPdfDocument(path);
                ReportDataWriter.WriteReportData(data, wrapper);
                wrapper.Save(argShowAfterSaving: false);

                using var document = PdfReader.Open(path, PdfDocumentOpenMode.Import);
                Assert.Equal(1, document.PageCount);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
