/*
 * Base for modules whose Start and Stop delegate to virtual StartModule and StopModule; by default
 * these only flip IsStarted and IsStopped and raise the Started or Stopped event.
 */
using System;

namespace CalriNia.Services.MultiUser.Modules
{
	public abstract class MultiUserBaseModule
	{
		public event Action<MultiUserBaseModule> Started;
		public event Action<MultiUserBaseModule> Stopped;

		public bool IsStarted { get; protected set; }
		public bool IsStopped { get; protected set; }

		protected readonly MultiUserService Service;

		protected virtual string Name => "MultiUserBaseModule";

		protected MultiUserBaseModule(MultiUserService service)
		{
			Service = service;
		}

		public void Start()
		{
			StartModule();
		}

		public void Stop()
		{
			// IsStarted is cleared after StopModule even when an override never calls OnStopped.
			StopModule();
			IsStarted = false;
		}

		protected void OnStarted()
		{
			IsStopped = false;
			IsStarted = true;
			Started?.Invoke(this);
		}

		protected void OnStopped()
		{
			IsStarted = false;
			IsStopped = true;
			Stopped?.Invoke(this);
		}

		protected virtual void StartModule()
		{
			OnStarted();
		}

		protected virtual void StopModule()
		{
			OnStopped();
		}
	}
}
