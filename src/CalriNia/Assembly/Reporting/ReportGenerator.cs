/*
 * Generates a PDF report for each training run by listening to the work-instructions model.
 * Starting a training begins tracking in ReportDataTracker. The completion trigger stops tracking
 * and hands the collected ReportData to a background task. That task builds the document and saves
 * it under a path built from the training name and a unique time string, without opening a viewer.
 * The finalizer removes the event subscription.
 */
using System;
using System.Threading.Tasks;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.Assembly.Reporting.PdfUtils;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using CalriNia.Assembly.Utilities;

namespace CalriNia.Assembly.Reporting
{
    public class ReportGenerator
    {
        private const string PDF_EXTENSION = ".pdf";
        private const string REPORT_NAME_PREFIX = "Report_";
        
        private readonly WorkInstructionsModel _workInstructionsModel;
        private readonly ReportDataTracker _reportDataTracker;

        public ReportGenerator(WorkInstructionsModel workInstructionsModel)
        {
            _workInstructionsModel = workInstructionsModel;
            _workInstructionsModel.PropertyChanged += WorkInstructionsModel_PropertyChanged;
            _reportDataTracker = new ReportDataTracker();
        }

        ~ReportGenerator()
        {
            _workInstructionsModel.PropertyChanged -= WorkInstructionsModel_PropertyChanged;
        }

        /// <summary>
        /// The file path is resolved on the calling thread; only building and saving the PDF run on
        /// a thread-pool task. Being async void, the caller cannot await it.
        /// </summary>
        private async void GenerateReportAsync(ReportData reportData)
        {
            var reportFilePath = GenerateReportFilePath(reportData.TrainingName);

            await Task.Run(() =>
            {
                var wrapper = ReportDataWriter.CreateNewPdfDocument(reportFilePath);
                ReportDataWriter.WriteReportData(reportData, wrapper);
                wrapper.Save(argShowAfterSaving: false);
            });
        }

        #region Event Handling

        private void WorkInstructionsModel_PropertyChanged(object sender, string propertyName)
        {
            switch (propertyName)
            {
                case nameof(WorkInstructionsModel.IsTrainingStarted):
                    // Only a change to true starts tracking; a change to false is ignored.
                    if(_workInstructionsModel.IsTrainingStarted) _reportDataTracker.StartTracking(_workInstructionsModel);
                    break;
                
                case nameof(WorkInstructionsModel.WasTrainingCompletedTrigger):
                    // Every change notification for this property ends tracking and writes a
                    // report, whatever its value.
                    StopTrackingAndGenerateReport();
                    break;
            }
        }

        private void StopTrackingAndGenerateReport()
        {
            _reportDataTracker.StopTracking();
            // The report data is read after tracking stops, and the handler returns without
            // waiting for the file.
            this.GenerateReportAsync(_reportDataTracker.ReportData);
        }

        #endregion

        private static string GenerateReportFilePath(string trainingName)
        {
            var reportDirectory = AssemblyFileIOUtilities.EnsureReportSaveDirectoryPath(trainingName, DateTime.Now);
            var uniqueId = AssemblyFileIOUtilities.GenerateUniqueDateTimeString();

            // Name, unique string and extension are joined directly; for training "Pump" and
            // unique string U the file is "Report_PumpU.pdf".
            var fileName = $"{REPORT_NAME_PREFIX}{trainingName}{uniqueId}{PDF_EXTENSION}";
            return reportDirectory + System.IO.Path.DirectorySeparatorChar + fileName;
        }
    }
}
