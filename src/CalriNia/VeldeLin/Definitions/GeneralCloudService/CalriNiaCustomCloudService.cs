using System;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;
using JetBrains.Annotations;
using UnityEngine;


namespace CalriNia.VeldeLin.Definitions.GeneralCloudService
{
  /// <summary>
  /// Baseclass for all CalriNiaCustomCloudServices.
  /// </summary>
  public abstract class CalriNiaCustomCloudService : BaseVeldeLinService, ICalriNiaCustomCloudService
  {
    /// <summary>
    /// The hosting service for handling cloud-based file sharing (e.g. synchronized collab session, cloud download, cloud upload).
    /// </summary>
    protected readonly ICalriNiaGeneralCloudService _generalCloudService;

    /// <summary>
    /// Root directory to be referenced in derived classes.
    /// </summary>
    protected ICalriNiaCloudDirectory _rootDirectory;

    /// <inheritdoc />
    public abstract bool IsReadyToUse { get; }

    #region ABSTRACT METHODS AND PROPERTIES    

    /// <inheritdoc />
    public abstract bool CompareIdentifier(PreferredCloudBackend cloudIdentifier);

    /// <summary>
    /// Download the given cloud file for the respective cloud custom cloud service.
    /// </summary>
    /// <param name="cloudFile">The input parameters are mostly the returned object of the "GetCloudFileFromUrl"-Method.</param>
    /// <returns>The byte array of the downloaded file.</returns>
    public abstract Task<byte[]> DownloadFile(ICalriNiaCloudFile cloudFile);

    /// <summary>
    /// Get directory content from the cloud service based on the selected cloud directory.
    /// </summary>
    /// <param name="cloudDirectory">The directory of which the content should be returned.</param>
    /// <returns>The containing files &amp; folders in the nested string list, e.g. [folders, files].</returns>
    public abstract Task<ICalriNiaDirectoryContent> GetDirectoryContent(ICalriNiaCloudDirectory cloudDirectory);

    /// <inheritdoc />
    public abstract Task<byte[]> TryLoadFileFromLocalDownloadFolderAsync(ICalriNiaCloudFile cloudFile);

    /// <summary>
    /// Create a valid, possibly temporal, URL to the given cloud file.
    /// </summary>
    /// <param name="cloudFile">The CalriNia cloud file for which a URL is intended to be returned.</param>
    /// <param name="validTime">The time in days the URL should be valid for.</param>
    /// <returns>The download URL.</returns>
    public abstract string CreateDownloadURL(ICalriNiaCloudFile cloudFile, double validTime);

    /// <summary>
    /// Create a valid, possibly temporal, URL to the given cloud directory.
    /// </summary>
    /// <param name="cloudDirectory">The CalriNia cloud directory for which a URL is intended to be returned.</param>
    /// <param name="validTime">The time in days the URL should be valid for.</param>
    /// <returns>The download URL.</returns>
    public abstract string CreateDownloadURL(ICalriNiaCloudDirectory cloudDirectory, double validTime);

    /// <summary>
    /// Creates a cloud file using the derived class.
    /// </summary>
    /// <inheritdoc cref="CreateCloudFile(ICalriNiaCloudDirectory, ICalriNiaDirectory, string, byte[])"/>
    public abstract Task<ICalriNiaCloudFile> CreateCloudFile(ICalriNiaCloudDirectory cloudDirectory, ICalriNiaDirectory targetLocalDirectory, ICalriNiaFile file);

    /// <summary>
    /// Synchronizes the given file with its respective cloud service. Optional, you may create the CalriNiaFile from
    /// the given content.
    /// </summary>
    /// <param name="cloudDirectory">The cloud directory to store the file in.</param>
    /// <param name="targetLocalDirectory">The local directory this file is located in.</param>
    /// <param name="filePath">The file path from the root of local directory to the file with file name itself.</param>
    /// <param name="content">The byte array of the content of the given file.</param>
    /// <returns>Return the CalriNiaCloudFile that was created from the file.</returns>
    public abstract Task<ICalriNiaCloudFile> CreateCloudFile(ICalriNiaCloudDirectory cloudDirectory, ICalriNiaDirectory targetLocalDirectory, string filePath, byte[] content);

    /// <summary>
    /// Create a cloud directory using the derived class.
    /// </summary>
    public abstract Task<ICalriNiaCloudDirectory> CreateCloudDirectory(ICalriNiaCloudDirectory cloudDirectory, string folderName, ICalriNiaDirectory localTargetDirectory);

    /// <summary>
    /// Deletes a (single) file in the cloud (using a derived class).
    /// </summary>
    /// <param name="cloudFile">The object representation of the file in the cloud.</param>
    /// <returns>True if the deletion was successful (True if the file did not exist from the start).</returns>
    public abstract Task<bool> DeleteCloudFile(ICalriNiaCloudFile cloudFile);

    /// <summary>
    /// Deletes a (single) file locally on the device.
    /// </summary>
    /// <param name="calriNiaCloudFile">The cloud file to delete locally (e.g. cache file).</param>
    /// <returns>The task result containing True if the deletion was successful</returns>
    public abstract Task<bool> DeleteLocalFileAsync(ICalriNiaCloudFile calriNiaCloudFile);

    /// <summary>
    /// Deletes a directory in the cloud and all recursive nested files / folders (using a derived class).
    /// </summary>
    /// <param name="cloudDirectory">The object representation of the directory in the cloud.</param>
    /// <returns>True if the deletion was successful (True if the folder did not exist from the start).</returns>
    public abstract Task<bool> DeleteCloudDirectory(ICalriNiaCloudDirectory cloudDirectory);

    /// <summary>
    /// Checks if a file exists in the cloud (using a derived class).
    /// </summary>
    /// <param name="cloudFile">The object representation of the file in the cloud to check for existence.</param>
    /// <returns>True if the file exists.</returns>
    public abstract Task<bool> ExistsRemoteAsync(ICalriNiaCloudFile cloudFile);

    /// <summary>
    /// Checks if a directory exists on the cloud (using a derived class).
    /// </summary>
    /// <param name="cloudDirectory">The object representation of the directory in the cloud to check for existence.</param>
    /// <returns>True if the file exists.</returns>
    public abstract Task<bool> ExistsRemoteAsync(ICalriNiaCloudDirectory cloudDirectory);

    /// <summary>
    /// Get the root directory of the current backend (aka the ".../anchors" path), based on the given local directory subfolder name, which may contain a relative subfolder path.
    /// </summary>
    /// <param name="localTargetDirectory">The local directory representation of the respective folder.</param>
    /// <param name="subFolders">Folders in which root folder will be created.</param>
    /// <returns>The ICalriNiaCloudDirectory representing the absolute system path (e.g. path of the ".../anchors" folder).</returns>
    public abstract ICalriNiaCloudDirectory GetRootDirectory(ICalriNiaDirectory localTargetDirectory, params string[] subFolders);

    /// <inheritdoc />
    public abstract ICalriNiaCloudFile GetCloudFileFromUrl(ICalriNiaDirectory localTargetDirectory,
                                                       string downloadUrl,
                                                       string sourceFullDisplayPath,
                                                       string directoryName,
                                                       string fileName);

    /// <inheritdoc />
    public abstract string MapSystemToDisplayPath(string systemPath);

    /// <inheritdoc />
    public abstract string MapDisplayToSystemPath(string displayPath);

    /// <inheritdoc />
    public abstract void TerminateCloudAction(int cloudTaskId);

    #endregion // ABSTRACT METHODS AND PROPERTIES

    #region EVENT HANDLING

    /// <inheritdoc />
    public event EventHandler<UploadStartedEventArgs> UploadStartedEvent;

    /// <inheritdoc />
    public event EventHandler<UploadFinishedEventArgs> UploadFinishedEvent;

    /// <inheritdoc />
    public event EventHandler<UploadProgressEventArgs> UploadProgressUpdateEvent;

    /// <inheritdoc />
    public event EventHandler<UploadFailedEventArgs> UploadFailedEvent;

    /// <inheritdoc />
    public event EventHandler<UploadAbortedEventArgs> UploadAbortedEvent;

    /// <inheritdoc />
    public event EventHandler<DownloadStartedEventArgs> DownloadStartedEvent;

    /// <inheritdoc />
    public event EventHandler<DownloadFinishedEventArgs> DownloadFinishedEvent;

    /// <inheritdoc />
    public event EventHandler<DownloadProgressEventArgs> DownloadProgressUpdateEvent;

    /// <inheritdoc />
    public event EventHandler<DownloadFailedEventArgs> DownloadFailedEvent;

    /// <inheritdoc />
    public event EventHandler<DownloadAbortedEventArgs> DownloadAbortedEvent;

    #endregion // EVENT HANDLING

    /// <inheritdoc />
    protected CalriNiaCustomCloudService(
      [NotNull]
      ICalriNiaGeneralCloudService hostingService,
      [NotNull]
      BaseCalriNiaCustomCloudServiceConfiguration configuration,
      [NotNull]
      Type appServiceInterfaceType)
      : base(configuration, appServiceInterfaceType)
    {
      // Assigned only here and readonly, so derived classes use the hosting service but can never
      // replace it. [NotNull] is an annotation only, so a null argument is not rejected at
      // runtime.
      _generalCloudService = hostingService;
      // This runs after the base constructor has finished. It uses the nested
      // AppServiceConfiguration rather than the configuration object handed to the base, and any
      // value the base assigned to ServiceConfiguration is overwritten.
      ServiceConfiguration = configuration.AppServiceConfiguration;
    }

    #region EVENT INVOCATION

    /// <summary>
    /// Invokes the UploadStartedEvent.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    protected void InvokeUploadStartedEvent(object sender, UploadStartedEventArgs args)
    {
      // C# lets only the declaring class raise a field-like event, so derived backends must go
      // through these protected wrappers. The null-conditional call reads the delegate once, so no
      // subscribers means nothing happens, and an unsubscribe during the call cannot cause a
      // NullReferenceException. Handlers run synchronously on whatever thread the derived class
      // calls from. An exception thrown by one handler propagates to the caller and skips the
      // remaining handlers. The sender is passed through unchanged, so it need not be this
      // service.
      UploadStartedEvent?.Invoke(sender, args);
    }

    /// <summary>
    /// Invokes the UploadFinishedEvent.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    protected void InvokeUploadFinishedEvent(object sender, UploadFinishedEventArgs args)
    {
      // The finished args carry the file but no task ID, so a subscriber cannot match this event
      // to a TaskId from progress events through the args alone.
      UploadFinishedEvent?.Invoke(sender, args);
    }

    /// <summary>
    /// Invokes the UploadProgressUpdateEvent.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    protected void InvokeUploadProgressUpdateEvent(object sender, UploadProgressEventArgs args)
    {
      // Handlers run inline with the transfer code that raises this, so slow work in a progress
      // handler delays the upload.
      UploadProgressUpdateEvent?.Invoke(sender, args);
    }

    /// <summary>
    /// Invokes the UploadFailedEvent.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    protected void InvokeUploadFailedEvent(object sender, UploadFailedEventArgs args)
    {
      // Subscribers learn only the task ID here, with no exception, unlike the download failure
      // event.
      UploadFailedEvent?.Invoke(sender, args);
    }

    /// <summary>
    /// Invokes the UploadAbortedEvent.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    protected void InvokeUploadAbortedEvent(object sender, UploadAbortedEventArgs args)
    {
      // Raising this is up to the derived class's TerminateCloudAction handling; the base class
      // never raises it on its own.
      UploadAbortedEvent?.Invoke(sender, args);
    }

    /// <summary>
    /// Invokes the DownloadStartedEvent.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    protected void InvokeDownloadStartedEvent(object sender, DownloadStartedEventArgs args)
    {
      // Subscribers receive the task ID here first, which later finished, failed and aborted
      // events for the same download refer to.
      DownloadStartedEvent?.Invoke(sender, args);
    }

    /// <summary>
    /// Invokes the DownloadFinishedEvent.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    protected void InvokeDownloadFinishedEvent(object sender, DownloadFinishedEventArgs args)
    {
      DownloadFinishedEvent?.Invoke(sender, args);
    }

    /// <summary>
    /// Invokes the InvokeDownloadProgressUpdateEvent.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    protected void InvokeDownloadProgressUpdateEvent(object sender, DownloadProgressEventArgs args)
    {
      // Progress args for downloads carry no task ID, so subscribers cannot attribute this call to
      // a specific download from the args.
      DownloadProgressUpdateEvent?.Invoke(sender, args);
    }

    /// <summary>
    /// Invokes the InvokeDownloadFailedEvent.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    protected void InvokeDownloadFailedEvent(object sender, DownloadFailedEventArgs args)
    {
      // The exception in the args is whatever the derived class supplies, and handlers should
      // allow it to be null.
      DownloadFailedEvent?.Invoke(sender, args);
    }

    /// <summary>
    /// Invokes the InvokeDownloadAbortedEvent.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    protected void InvokeDownloadAbortedEvent(object sender, DownloadAbortedEventArgs args)
    {
      DownloadAbortedEvent?.Invoke(sender, args);
    }

    #endregion // EVENT INVOCATION
  }
}
