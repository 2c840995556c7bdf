using System;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using JetBrains.Annotations;

namespace CalriNia.VeldeLin.Definitions.GeneralCloudService
{
  /// <summary>
  /// Event argument class for the UploadProgressUpdateEvent.
  /// </summary>
  public class UploadProgressEventArgs : EventArgs
  {
    /// <summary>
    /// Percent of upload that has been already completed.
    /// </summary>
    [PublicAPI]
    public int Percentage { get; private set; }

    /// <summary>
    /// Bytes of the file that have been already uploaded.
    /// </summary>
    [PublicAPI]
    public long BytesTransferred { get; private set; }

    /// <summary>
    /// Total bytes of the file being uploaded.
    /// </summary>
    [PublicAPI]
    public long TotalBytes { get; private set; }

    /// <summary>
    /// The current task ID. A unique number for each task queued/running/finished.
    /// </summary>
    [PublicAPI]
    public int TaskId { get; private set; }

    /// <summary>
    /// The remote filepath used for uploading the file (standardized clouddir path).
    /// </summary>
    [PublicAPI]
    public string RemoteFilePath { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="percentage"></param>
    /// <param name="bytesTransferred"></param>
    /// <param name="totalBytes"></param>
    /// <param name="remoteFilePath"></param>
    public UploadProgressEventArgs(int percentage, long bytesTransferred, long totalBytes, string remoteFilePath,
                                   int taskId)
    {
      // Values are stored exactly as given. Nothing checks that Percentage is within 0..100 or
      // that BytesTransferred does not exceed TotalBytes, and the caller computes the percentage
      // separately. For example, 512 of 2048 bytes is 25 percent, but only if the caller passes
      // 25.
      Percentage = percentage;
      BytesTransferred = bytesTransferred;
      TotalBytes = totalBytes;
      TaskId = taskId;
      RemoteFilePath = remoteFilePath;
    }
  }

  /// <summary>
  /// Event argument class for the UploadFinishedEvent. Only valid if the _uploadProgress was 100%.
  /// </summary>
  public class UploadFinishedEventArgs : EventArgs
  {
    /// <summary>
    /// The uploaded cloud file.
    /// </summary>
    [PublicAPI]
    public ICalriNiaFile CloudFile { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="cloudFile">The uploaded file.</param>
    public UploadFinishedEventArgs(ICalriNiaCloudFile cloudFile)
    {
      // The constructor accepts an ICalriNiaCloudFile but the property exposes it as ICalriNiaFile,
      // so subscribers must cast back to reach cloud-specific members.
      CloudFile = cloudFile;
    }
  }

  /// <summary>
  /// Event argument class for the UploadFailedEvent.
  /// </summary>
  public class UploadFailedEventArgs : EventArgs
  {
    /// <summary>
    /// The task ID.
    /// </summary>
    [PublicAPI]
    public int TaskId { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="taskId">The task ID.</param>
    public UploadFailedEventArgs(int taskId)
    {
      // Only the task ID is carried, with no path or exception, so subscribers identify the failed
      // upload by matching this ID against the one seen in earlier progress events.
      TaskId = taskId;
    }
  }

  /// <summary>
  /// Event argument class for the UploadAbortedEvent.
  /// </summary>
  public class UploadAbortedEventArgs : EventArgs
  {
    /// <summary>
    /// The task ID.
    /// </summary>
    [PublicAPI]
    public int TaskId { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="taskId">The task ID.</param>
    public UploadAbortedEventArgs(int taskId)
    {
      // Aborts have their own event separate from failures, so handlers can tell a cancelled task
      // from an error by which event fired.
      TaskId = taskId;
    }
  }

  /// <summary>
  /// Event argument class for the DownloadStartedEvent.
  /// </summary>
  public class DownloadStartedEventArgs : EventArgs
  {
    /// <summary>
    /// The task ID.
    /// </summary>
    [PublicAPI]
    public int TaskId { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="taskId">The task ID.</param>
    public DownloadStartedEventArgs(int taskId)
    {
      // Carries only the task ID; later download events for the same task are matched by this
      // number.
      TaskId = taskId;
    }
  }

  /// <summary>
  /// Event argument class for the DownloadProgressUpdateEvent.
  /// </summary>
  public class DownloadProgressEventArgs : EventArgs
  {
    /// <summary>
    /// Percent of download that has been already completed.
    /// </summary>
    public int Percentage { get; private set; }

    /// <summary>
    /// Bytes of the file that have been already downloaded.
    /// </summary>
    public long BytesReceived { get; private set; }

    /// <summary>
    /// Total bytes of the file being downloaded.
    /// </summary>
    public long TotalBytes { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="percentage"></param>
    /// <param name="bytesReceived"></param>
    /// <param name="totalBytes"></param>
    public DownloadProgressEventArgs(int percentage, long bytesReceived, long totalBytes)
    {
      // This args type has no task ID, so a subscriber tracking several concurrent downloads has
      // to tie progress to a download by other means.
      Percentage = percentage;
      BytesReceived = bytesReceived;
      TotalBytes = totalBytes;
    }
  }

  /// <summary>
  /// Event argument class for the DownloadFinishedEvent.
  /// </summary>
  public class DownloadFinishedEventArgs : EventArgs
  {
    /// <summary>
    /// The task ID.
    /// </summary>
    public int TaskId { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="taskId">The task ID.</param>
    /// <param name="cloudFile">The downloaded file.</param>
    public DownloadFinishedEventArgs(int taskId, ICalriNiaCloudFile cloudFile)
    {
      TaskId = taskId;
    }
  }

  /// <summary>
  /// Event argument class for the DownloadFailedEvent.
  /// </summary>
  public class DownloadFailedEventArgs : EventArgs
  {
    /// <summary>
    /// The task ID.
    /// </summary>
    public int TaskId { get; private set; }

    /// <summary>
    /// The occurred exception during the download.
    /// </summary>
    public Exception Exception { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="taskId">The task ID.</param>
    /// <param name="exception">The occurred exception.</param>
    public DownloadFailedEventArgs(int taskId, Exception exception)
    {
      // The exception is stored without a null check, so handlers should allow for a null
      // Exception.
      TaskId = taskId;
      Exception = exception;
    }
  }

  /// <summary>
  /// Event argument class for the DownloadAbortedEvent.
  /// </summary>
  public class DownloadAbortedEventArgs : EventArgs
  {
    /// <summary>
    /// The task ID.
    /// </summary>
    public int TaskId { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="taskId">The task ID.</param>
    public DownloadAbortedEventArgs(int taskId)
    {
      TaskId = taskId;
    }
  }
}
