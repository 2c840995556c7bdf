/*
 * Drives a processing run: StartProcessing initializes the args, raises the first progress update
 * on the caller's thread and starts the subclass's ProcessingRoutine as a coroutine through
 * CalnoDex. Progress, failure, cancel and completion events are queued onto the main-thread queue.
 * The queued lambdas read the delegate fields only when they run, so clearing a field drops events
 * that are still pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Utilities.UnityEngineUtils;
using UnityEngine;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace CalriNia.Peldevik
{
    /// <summary>
    /// Base for PELDEVIK processors. Except for the first progress update, events are queued onto the
    /// main thread, so they can be raised from a background task.
    /// </summary>
    public abstract class PeldevikProcessor<T> : PeldevikProcessor where T : PeldevikProcessingArgs
    {
        public Action<T> ProgressUpdated;

        public Action<T> Completed;
        public Action<T> Failed;

        public Action<T> OnCancel;

        public T ProcessingArgs;

        protected abstract IEnumerator ProcessingRoutine();

	    /// <summary>
	    /// Imports the Peldevik-file
	    /// </summary>
	    /// <param name="args">args that keep track about several meta data and progress on the Peldevik import process</param>
	    public void StartProcessing(T args)
        { 
            PeldevikConstants.InitializePropertyFields();
            try
            {
                args.Initialize(this);
            }
            catch (Exception exception)
            {
                args.ProcessingStateInformation.ExceptionStack.Add(exception);
                Debug.LogException(exception);
                // Assigned before InvokeOnFail because that method reads ProcessingArgs, and the
                // coroutine is never started.
                ProcessingArgs = args;
                InvokeOnFail();
                return;
            }

            ProcessingArgs = args;
            
            // This first update runs synchronously on the caller's thread.
            ProgressUpdated?.Invoke(ProcessingArgs);

            CalnoDex.RemoteStartCoroutine(ProcessingRoutine());
        }

        protected void InvokeOnProgress()
        {
            CalnoDex.EnqueueActionToMainThreadQueue(() => { ProgressUpdated?.Invoke(ProcessingArgs); });
        }

        protected void InvokeOnFail()
        {
            ShowExceptionStack("Processing failed:");
            ProcessingArgs.FailProcessing();
            // FailProcessing runs at once, so the state has already changed before Failed reaches
            // the main thread.
            CalnoDex.EnqueueActionToMainThreadQueue(() => { Failed?.Invoke(ProcessingArgs); });
        }

        protected void InvokeOnCancel()
        {
            ShowExceptionStack("Processing canceled:");
            ProcessingArgs.CancelProcessing();
            CalnoDex.EnqueueActionToMainThreadQueue(() => { OnCancel?.Invoke(ProcessingArgs); });
        }

        protected void InvokeOnComplete()
        {
            // Logs only when the exception stack holds entries, so a run without exceptions logs
            // nothing.
            ShowExceptionStack("Processing succeeded with errors:");
            ProcessingArgs.CurrentState = PeldevikProcessingState.Finished;
            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                Completed?.Invoke(ProcessingArgs);
            });
            
        }
        
        /// <summary>
        /// Queued, so a step's progress can be reported from a background thread and is applied on
        /// the main thread.
        /// </summary>
        protected override void ProgressStateInformation(PeldevikProcessingStep step, float progress)
        {
            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                ProcessingArgs.ProcessingStateInformation.SetProgress(step, progress);
            });
        }

        private void ShowExceptionStack(string message)
        {
	        var processingStateInformation = ProcessingArgs?.ProcessingStateInformation;
	        var exceptionStack = processingStateInformation?.ExceptionStack;

	        if (exceptionStack != null && exceptionStack.Count > 0)
	        {
		        CalnoDex.EnqueueActionToMainThreadQueue(() =>
		        {
			        Debug.LogError(message);
		        });
			

		        // One queued log per exception after the header, and each lambda captures its own
		        // iteration variable.
		        foreach (var exception in exceptionStack)
		        {
			        CalnoDex.EnqueueActionToMainThreadQueue(() =>
			        {
				        Debug.LogException(exception);
			        });
		        }
	        }
        }
    }
}
