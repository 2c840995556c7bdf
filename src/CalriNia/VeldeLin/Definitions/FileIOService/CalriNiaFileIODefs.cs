using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Utilities.FileIOUtils;
using JetBrains.Annotations;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.FileIOService
{
  #region ASYNC PARAMETERS BASECLASS

  /// <summary>
  /// Parameters for async file system methods.
  /// </summary>
  public abstract class FileIOAsyncParameters
  {
    //--- Empty baseclass for all possible file io parameter types. ---//
  }

  #endregion // ASYNC PARAMETERS BASECLASS

  #region IO RESULT RETURN TYPE

  /// <summary>
  /// Result for the io operations.
  /// </summary>
  /// <typeparam name="T">The type of the content to return.</typeparam>
  public class IOResult<T> : IOResult
  {
    /// <summary>
    /// The content of the reading operation.
    /// </summary>
    [PublicAPI]
    public T Result { get; private set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    public IOResult()
    {
      //--- EMPTY ---//
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="result">The resulting content of the associated io operation.</param>
    public IOResult(T result)
    {
      // Setting a result here does not mark success. SuccessState stays Pending, so Success is
      // false until Succeed is called.
      Result = result;
    }

    /// <summary>
    /// Succeeds the operation and sets the resulting content.
    /// </summary>
    /// <param name="result">The resulting content of the associated io operation.</param>
    [PublicAPI]
    public void Succeed(T result)
    {
      // Result is assigned before the state flips, so once Success reads true the value is already
      // in place.
      Result = result;
      Succeed();
    }
  } // io result

#endregion // IO RESULT RETURN TYPE

  #region IO RESULT BASECLASS

  /// <summary>
  /// The output for the input generic fileiorequest. The result includes information about the result state (if the
  /// operation was successful or not) but not in form of a HTTP-Code but as a VeldeLinStatusCode mapping. This
  /// Means that therefore information given in the FileIOResult depends on the configured FileIO-Service.
  /// </summary>
  public class IOResult
  {
    /// <summary>
    /// True if the respective operation succeeded, False otherwise.
    /// </summary>
    [PublicAPI]
    public bool Success => SuccessState == IOResultSuccessState.Success;

    /// <summary>
    /// The status  of the io operation.
    /// </summary>
    public IOResultSuccessState SuccessState { get; protected set; } = IOResultSuccessState.Pending;

    /// <summary>
    /// Stack of exceptions, standard initialized as an empty set.
    /// </summary>
    public HashSet<Exception> ExceptionStack { get; } = new HashSet<Exception>();

    /// <summary>
    /// Constructor.
    /// </summary>
    public IOResult()
    {
    } // io result

    /// <summary>
    /// Succeeds the operation and sets the resulting content.
    /// </summary>
    [PublicAPI]
    public void Succeed()
    {
      // Success is true only for this state, so Pending and Failure both count as unsuccessful.
      // Nothing prevents a later Fail from overriding this.
      SuccessState = IOResultSuccessState.Success;
    }

    /// <summary>
    /// Fails the operation by logging the given message.
    /// </summary>
    /// <param name="message">The failure message.</param>
    [PublicAPI]
    public void Fail([NotNull]
                     string message)
    {
      // A new Exception is created per call, so repeated identical messages are all kept. Because
      // ExceptionStack is a HashSet, insertion order is not preserved despite the name.
      ExceptionStack.Add(new Exception(message));
      SuccessState = IOResultSuccessState.Failure;
    }

    /// <summary>
    /// Fails the operation by logging the given exception.
    /// </summary>
    /// <param name="exception">The failure exception.</param>
    [PublicAPI]
    public void Fail(Exception exception)
    {
      // The same exception instance added twice is kept only once. HashSet allows a single null
      // entry, so Fail(null) records a null element.
      ExceptionStack.Add(exception);
      SuccessState = IOResultSuccessState.Failure;
    }
  }

  #endregion // IO RESULT BASECLASS

  #region PATH TYPE BASECLASS

  /// <summary>
  /// Base class for path types (e.g. path without filename).
  /// </summary>
  [Serializable]
  public class FilePathType : PathType
  {
    [Tooltip(
               "Example: Create a subfolder within the default storage location by typing e.g. CALRINIA/NEW_FOLDER_EXAMPLE. This will create a CALRINIA and a subsequent NEW_FOLDER_EXAMPLE folder within the default storage location.")]
    public string FileName;

    /// <inheritdoc cref="PathType.GetFullPath()" />
    public override string GetFullPath()
    {
      // The whole combined string, file name included, is lowercased. On case-sensitive file
      // systems, files must be stored under the lowercased name for this path to match.
      return CalriNiaFileIOUtilities.CombinePaths(DefaultStorageLocation, CustomSubPath,FileName).ToLowerInvariant();
    }

    /// <inheritdoc cref="PathType.GetFullPath()" />
    [PublicAPI]
    public string GetDirectoryPath()
    {
      // The empty last segment yields the directory path without a file name, the same value as
      // the base GetFullPath.
      return CalriNiaFileIOUtilities.CombinePaths(DefaultStorageLocation, CustomSubPath, "").ToLowerInvariant();
    }
  }

  /// <summary>
  /// Path type which is used to determine the entire file path without the filename. Supports custom base folder extension using the inspector.
  /// </summary>
  [Serializable]
  public class PathType
  {
    [Tooltip(
               "Example: Create a subfolder within the default storage location by typing e.g. CALRINIA/NEW_FOLDER_EXAMPLE. This will create a CALRINIA and a subsequent NEW_FOLDER_EXAMPLE folder within the default storage location.")]
    public DefaultPath DefaultStorageLocation;

    [Tooltip(
               "Example: Create a subfolder within the default storage location by typing e.g. CALRINIA/NEW_FOLDER_EXAMPLE. This will create a CALRINIA and a subsequent NEW_FOLDER_EXAMPLE folder within the default storage location.")]
    public string CustomSubPath;

    /// <summary>
    /// Any non-empty string counts as a custom sub path, including one made only of whitespace.
    /// </summary>
    public bool HasCustomSubPath => !string.IsNullOrEmpty(CustomSubPath);

    /// <summary>
    /// Returns the full path as a string. For creation of dynamic paths, save the object in a new array variable and modify and get sucessively.
    /// </summary>
    /// <returns>The combined path without the file name, notice that the combined path represents the full project path and thus follows a fixed usage.</returns>
    public virtual string GetFullPath()
    {
      // The empty third segment leaves the file name out; FilePathType overrides this to append
      // FileName.
      return CalriNiaFileIOUtilities.CombinePaths(DefaultStorageLocation, CustomSubPath,"").ToLowerInvariant();
    }

    /// <summary>
    /// Returns the parent directory path as a string.
    /// </summary>
    /// <returns>The combined path to the parent parent dir, notice that the combined path represents the full project
    /// path and thus follows a fixed usage.</returns>
    public virtual string GetParentPath()
    {
      // The last segment of CustomSubPath is dropped. With CustomSubPath "A/B", the parent is the
      // lowercased ".../a"; with a single segment it is the default storage root.
      string subPath = (CustomSubPath ?? "").TrimEnd('/', '\\');
      int lastSeparator = subPath.LastIndexOfAny(new[] { '/', '\\' });
      string parentSubPath = lastSeparator > 0 ? subPath.Substring(0, lastSeparator) : "";
      return CalriNiaFileIOUtilities.CombinePaths(DefaultStorageLocation, parentSubPath,"").ToLowerInvariant();
    }
  }

  #endregion // PATH TYPE BASECLASS
} // namespace
