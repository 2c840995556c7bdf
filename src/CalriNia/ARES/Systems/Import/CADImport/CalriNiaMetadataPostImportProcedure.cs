/*
 * Holds a CAD file's import back until metadata for its root objects has arrived, and reports the
 * outcome through five progress events. Execute raises Started, then finishes at once in any of
 * four cases: the metadata service is missing or not listening, metadata are unusable, or the file
 * sits under a received-files folder. Otherwise it starts a stopwatch and a polling wait.
 * WaitForMetadataAsync loops while any root still has metadata pending, logging every 15 seconds
 * of total time and handing over to the metadata manager after 30 seconds of one wait. The manager
 * gets two callbacks: StopAwaitingMetadata ends the procedure, and RestartAwaitingMetadata starts
 * a fresh wait with a new token.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalriNia.Services.MetadataProviderService;
using JetBrains.Annotations;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CalriNia.ARES.Systems.Import.CADImport
{
    /// <summary>
    /// Empty subclass that gives the metadata post-import configuration its own entry in Unity's
    /// Create Asset menu.
    /// </summary>
    [CreateAssetMenu(
        menuName = "CalriNia/Services/CAD Import Service/Metadata Post Import Procedure",
        fileName = "CalriNiaMetadataPostImportProcedureConfiguration", order = 14)]
    public class CalriNiaMetadataPostImportProcedureConfiguration : CalriNia.VeldeLin.Definitions.GeneralImportService.CalriNiaPostImportProcedureConfiguration
    {
    }

    /// <summary>
    /// Per-run state lives in fields (stopwatch, token source, event args, skip flag), so an
    /// instance tracks one import at a time and a second Execute overwrites them.
    /// </summary>
    [UsedImplicitly]
    public class CalriNiaMetadataPostImportProcedure :
        CalriNia.VeldeLin.Utilities.InterfaceUtils.ICalriNiaPostImportProcedure
    {
        /// <summary>
        /// Length of one waiting window, measured from the start of each wait rather than from
        /// Execute; when it runs out the metadata manager is handed the stop and restart callbacks.
        /// </summary>
        private const int TIMEOUT_IN_SECONDS = 30;
        /// <summary>
        /// Compared against total stopwatch time through _lastLogTime, which is never reset on
        /// restart, so the log keeps a steady 15-second cadence across waits.
        /// </summary>
        private const int LOG_UPDATE_FREQUENCY_IN_SECONDS = 15;

        private Hierarchy.MetadataManager _metadataManager;

        private CancellationTokenSource _cancellationTokenSource;
        private VeldeLin.Definitions.GeneralImportService.FileImportEventArgs _fileImportEventArgs;

        private Stopwatch _stopwatch;
        private double _lastLogTime = 0;

        /// <summary>
        /// While true, ShowProgress skips Finish, which needs the stopwatch and event args that are
        /// only assigned after the skip check has passed.
        /// </summary>
        private bool _skipProcedure;

        public bool ContinueOnFailed => true;

        public event EventHandler<VeldeLin.Definitions.GeneralImportService.PostImportProgressUpdate>
            PostImportProcedureStarted;
        public event EventHandler<VeldeLin.Definitions.GeneralImportService.PostImportProgressUpdate>
            PostImportProcedureExecuting;
        public event EventHandler<VeldeLin.Definitions.GeneralImportService.PostImportProgressUpdate>
            PostImportProcedureCompleted;
        public event EventHandler<VeldeLin.Definitions.GeneralImportService.PostImportProgressUpdate>
            PostImportProcedureFailed;
        public event EventHandler<VeldeLin.Definitions.GeneralImportService.PostImportProgressUpdate>
            PostImportProcedureCanceled;

        public void Execute(VeldeLin.Definitions.GeneralImportService.FileImportEventArgs fileImportEventArgs)
        {
            ShowProgress(
                VeldeLin.Definitions.GeneralImportService.PostImportProgressState.Started,
                0f,
                fileImportEventArgs);

            // Look up the metadata-provider service
            var metadataService =
                VeldeLin.Core.Application.CalnoDex
                    .GetService<CalriniaMetadataProviderService>();
            // The path test is an ordinal, case-sensitive substring match on backslash separators,
            // so a path containing \receivedfiles\ skips, while \ReceivedFiles\ or a forward-slash
            // path does not.
            _skipProcedure = metadataService is null ||
                             !metadataService.IsListeningForMetadata ||
                             !Metadata.DataBinding.MetadataModel.AreMetadataUsable ||
                             fileImportEventArgs.File.FullDisplayPath.Contains("\\receivedfiles\\");
            if (_skipProcedure)
            {
                // Reported as Finished rather than silently returning, so listeners still get a
                // completion event; Finish is bypassed because _skipProcedure is true.
                ShowProgress(
                    VeldeLin.Definitions.GeneralImportService.PostImportProgressState.Finished,
                    1.0f, fileImportEventArgs);
                return;
            }

            // These fields are set only once the wait is really going to run; the wait, the
            // callbacks and Finish all read them.
            _metadataManager = UnityEngine.Object.FindObjectOfType<Hierarchy.MetadataManager>();
            _fileImportEventArgs = fileImportEventArgs;

            // Runs across every restart of the wait and is stopped only by Finish or the catch
            // blocks, so the final log covers the whole blocked time.
            _stopwatch = Stopwatch.StartNew();
            Debug.Log($"[CalriNiaMetadataPostImportProcedure] Started to actively delay the regular Import of \"{_fileImportEventArgs.File.DisplayName}\"..");

            RestartAwaitingMetadata();
        }

        private void RestartAwaitingMetadata()
        {
            // A new source per wait, so Cancel always signals the most recent wait.
            _cancellationTokenSource = new CancellationTokenSource();
            // Started without awaiting: Execute returns at once and the outcome arrives later
            // through the events, while exceptions are handled inside WaitForMetadataAsync.
            WaitForMetadataAsync(_fileImportEventArgs, _cancellationTokenSource.Token);
        }

        private void ResetTimeout()
        {
            // Hands control to the metadata manager with two continuations: stopping reports
            // Finished, and restarting opens a new 30-second window with a fresh token.
            _metadataManager.AbortAwaitingMetadataConfirmationTrigger(
                StopAwaitingMetadata,
                RestartAwaitingMetadata);
        }

        private void StopAwaitingMetadata()
        {
            ShowProgress(
                VeldeLin.Definitions.GeneralImportService.PostImportProgressState.Finished,
                1.0f, _fileImportEventArgs);
            Debug.Log("[CalriNiaMetadataPostImportProcedure] Stopped by User interaction..");
        }

        private async Task WaitForMetadataAsync(
            VeldeLin.Definitions.GeneralImportService.FileImportEventArgs args,
            CancellationToken cancellationToken)
        {
            // Marks the start of this window. Example: a wait begun at 0 s times out at 30 s; if
            // it is restarted at 42 s, the next window ends at 72 s.
            var lastTimeoutCheckTime = _stopwatch.Elapsed.TotalSeconds;

            try
            {
                // Keep checking until the metadata for the main root present is available
                while (args.RootGameObjects.Any(rootGameObject =>
                    _metadataManager.HasMetadata(rootGameObject.name) &&
                    _metadataManager.HasPendingMetadata(rootGameObject.name)))
                {
                    // Cancel is observed here, once per pass, and lands in the
                    // OperationCanceledException handler.
                    cancellationToken.ThrowIfCancellationRequested();

                    if (_stopwatch.Elapsed.TotalSeconds - _lastLogTime >= LOG_UPDATE_FREQUENCY_IN_SECONDS)
                    {
                        _lastLogTime = _stopwatch.Elapsed.TotalSeconds;
                        Debug.Log($"[CalriNiaMetadataPostImportProcedure] Waiting for available Metadata of \"{args.File.DisplayName}\" " +
                                  $"(since a total of '{_stopwatch.Elapsed.TotalSeconds:F2}' seconds)..");
                    }

                    // No Provider available for timeout period
                    if (_stopwatch.Elapsed.TotalSeconds - lastTimeoutCheckTime >= TIMEOUT_IN_SECONDS)
                    {
                        Debug.Log($"[CalriNiaMetadataPostImportProcedure] Providing a dialog to cancel the Metadata awaiting of \"{args.File.DisplayName}\"..");
                        ResetTimeout();
                        // Returns without reporting any state; the outcome now depends on which
                        // callback the manager invokes.
                        return;
                    }

                    // Gives control back so the calling thread keeps running between checks
                    // instead of blocking on the loop.
                    await Task.Yield();
                }

                Debug.Log($"[CalriNiaMetadataPostImportProcedure] Successfully awaited Metadata of \"{args.File.DisplayName}\"..");

                ShowProgress(
                    VeldeLin.Definitions.GeneralImportService.PostImportProgressState.Finished,
                    1.0f, args);
            }
            catch (OperationCanceledException)
            {
                _stopwatch.Stop();
                Debug.LogWarning(
                    $"[CalriNiaMetadataPostImportProcedure] Waiting for Metadata on \"{args.File.DisplayName}\" was cancelled..");
                ShowProgress(
                    VeldeLin.Definitions.GeneralImportService.PostImportProgressState.Canceled,
                    1.0f, args);
            }
            catch (Exception e)
            {
                // Any other exception is reported as Failed instead of escaping the unawaited
                // task.
                _stopwatch.Stop();
                Debug.LogError(
                    $"[{nameof(CalriNiaMetadataPostImportProcedure)}] Failed to wait for Metadata on \"{args.File.DisplayName}\":\n{e}");
                ShowProgress(
                    VeldeLin.Definitions.GeneralImportService.PostImportProgressState.Failed,
                    1.0f, args);
            }
        }

        private void ShowProgress(
            VeldeLin.Definitions.GeneralImportService.PostImportProgressState state,
            float progressValue,
            VeldeLin.Definitions.GeneralImportService.FileImportEventArgs args)
        {
            string stateString = "";
            EventHandler<VeldeLin.Definitions.GeneralImportService.PostImportProgressUpdate> updateEvent;
            // Maps each state to its label and event; Executing is labelled "Execute". An unmapped
            // state builds an update but raises nothing, though Finish below still runs for it.
            switch (state)
            {
                case VeldeLin.Definitions.GeneralImportService.PostImportProgressState.Started:
                    stateString = "Started";
                    updateEvent = PostImportProcedureStarted;
                    break;
                case VeldeLin.Definitions.GeneralImportService.PostImportProgressState.Executing:
                    stateString = "Execute";
                    updateEvent = PostImportProcedureExecuting;
                    break;
                case VeldeLin.Definitions.GeneralImportService.PostImportProgressState.Finished:
                    stateString = "Finished";
                    updateEvent = PostImportProcedureCompleted;
                    break;
                case VeldeLin.Definitions.GeneralImportService.PostImportProgressState.Failed:
                    stateString = "Failed";
                    updateEvent = PostImportProcedureFailed;
                    break;
                case VeldeLin.Definitions.GeneralImportService.PostImportProgressState.Canceled:
                    stateString = "Canceled";
                    updateEvent = PostImportProcedureCanceled;
                    break;
                default:
                    updateEvent = null;
                    break;
            }

            var progressUpdate =
                new VeldeLin.Definitions.GeneralImportService.PostImportProgressUpdate(
                    this,
                    stateString,
                    progressValue,
                    args,
                    state);

            // Only the "Executing" and "Started" state must not end the procedure since else the
            // queue will wait to eternity otherwise even
            if (!_skipProcedure &&
                state != VeldeLin.Definitions.GeneralImportService.PostImportProgressState.Executing &&
                state != VeldeLin.Definitions.GeneralImportService.PostImportProgressState.Started)
            {
                // Runs before the event is raised, so the blocked-time log is written before any
                // listener reacts.
                Finish();
            }

            updateEvent?.Invoke(this, progressUpdate);
        }

        private void Finish()
        {
            _stopwatch.Stop();
            Debug.Log($"[{nameof(CalriNiaMetadataPostImportProcedure)}] Blocked " +
                      $"the import of \"{_fileImportEventArgs.File.DisplayName}\" for a total of '{_stopwatch.Elapsed.TotalSeconds:F2}' seconds..");
        }

        public void Cancel(VeldeLin.Definitions.GeneralImportService.FileImportEventArgs args)
        {
            // Signals the token of the latest wait; the loop throws on its next check.
            _cancellationTokenSource.Cancel();
        }
    }
}
