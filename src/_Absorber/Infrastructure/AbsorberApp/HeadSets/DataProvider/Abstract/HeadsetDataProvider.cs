using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace _Absorber.Infrastructure.AbsorberApp.HeadSets.DataProvider.Abstract
{
	/// <summary>
	/// DataProvider class used by the headset component. Where the abstract definition for specific devices
	/// are located.  Lets a device be extended to implement different methods of retrieving data from a device (Internal vs. External)
	/// </summary>
	public abstract class HeadsetDataProvider : ScriptableObject
	{
		protected AbsorberHeadset headset;

		protected CancellationTokenSource cts;

		protected abstract List<DataAction> DataActionList { get; }
		/// <summary>
		/// Each action is started and not awaited; it must return quickly and do its long work
		/// asynchronously, watching the token.
		/// </summary>
		protected delegate void DataAction(CancellationToken token);
		
		public abstract void OnEnable();

		public virtual void OnDestroy()
		{
			StopDataActions();
			// cts is not set to null here, so a later StartDataActions would cancel and dispose it
			// again.
			cts?.Dispose();
		}

		public virtual void StartDataActions()
		{
			if (cts != null)
			{
				// A restart cancels the running actions before a new token is created, so two sets
				// of actions never share one token.
				StopDataActions();
				cts.Dispose();
			}
			
			cts = new CancellationTokenSource();
			// DataActionList must not be null here; each subclass fills it in OnEnable.
			foreach (var action in DataActionList)
			{
				action(cts.Token);
			}
		}

		public virtual void StopDataActions()
		{
			if (cts != null && !cts.IsCancellationRequested)
			{
				cts.Cancel();
			}
		}

		public virtual void SetHeadset(AbsorberHeadset headset)
		{
			this.headset = headset;
		}
	}
}
