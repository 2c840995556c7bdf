using System;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;

namespace CalriNia.VeldeLin.Definitions.GeneralCloudService
{
	/// <summary>
	/// Eventhandler for cloud service file upload start.
	/// </summary>
	public class UploadStartedEventArgs : EventArgs
	{
		/// <summary>
		/// Initialises a new instance of the <see cref="UploadStartedEventArgs"/> class.
		/// </summary>
		/// <param name="taskId">Identifier of task uploading file.</param>
		public UploadStartedEventArgs(int taskId)
		{
			// Any int is accepted, including zero or negative values, and it cannot change after
			// construction.
			TaskId = taskId;
		}

		/// <summary>
		/// Gets the identifier of the task uploading the file.
		/// </summary>
		public int TaskId { get; private set; }
	}
}
