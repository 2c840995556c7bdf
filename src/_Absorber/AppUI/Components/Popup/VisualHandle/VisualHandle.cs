/*
 * Gives a visual element a one-way lifecycle of Initializing, then Opened, then Closed, while
 * subclasses supply the binding, opening and closing steps. Setting HandleVisual stores the
 * element and calls BindToVisual. OpenHandle works only from Initializing and CloseHandle only
 * from Opened, and each moves on only if its Impl method returns true. Each transition notifies
 * its event once and then clears it. Dispose force-closes the handle and warns if it was never
 * opened.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine.UIElements;
using UnityEngine;
using ZLogger;

namespace _Absorber.AppUI.Components.Popup.VisualHandle {
	[AbsLog]
	public abstract class VisualHandle<TVisual> : IDisposable where TVisual : VisualElement {

		private readonly TVisual _handleVisual;
		public HandleState State { get; private set; }

		#region Storage

		private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<VisualHandle<TVisual>>());
		private static ILogger Logger => _loggerLazy.Value;

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void OnRuntimeInitializeOnLoadMethod() {
			// When run, this swaps an already-created lazy logger for a fresh one, so the next
			// access fetches a new logger.
			if(_loggerLazy.IsValueCreated)
				_loggerLazy = new(ZLog.GetLogger<VisualHandle<TVisual>>);
		}
        #endregion

        #region Constructors
        public TVisual HandleVisual {
            get => _handleVisual;
            init {
                _handleVisual = value;
                BindToVisual(value);
            }
        }
        #endregion

        #region Events

        internal delegate void OnOpenedDelegate(VisualHandle<TVisual> handle);
		internal event OnOpenedDelegate OnOpened;

		public delegate void OnClosedDelegate(VisualHandle<TVisual> handle, bool forceClosed);
		public event OnClosedDelegate OnClosed;

		#endregion

		#region Core Functionality

		protected abstract void BindToVisual(TVisual visual);

		protected bool OpenHandle() {
			if (State != HandleState.Initializing) return false;
			if (!OpenHandleImpl()) return false;

			State = HandleState.Opened;
			OnOpened?.Invoke(this);
			// Clearing the subscribers drops references to them; the state check means this event
			// cannot fire again anyway.
			OnOpened = null;
			return true;
		}
		
		protected abstract bool OpenHandleImpl();

		protected bool CloseHandle(bool forceClose = false) {
			if (State != HandleState.Opened) return false;
			if(!CloseHandleImpl()) return false;

			State = HandleState.Closed;
			// forceClosed is true when the close comes from Dispose.
			OnClosed?.Invoke(this, forceClose);
			OnClosed = null;
			return true;
		}

		protected abstract bool CloseHandleImpl();
		#endregion

		public void Dispose() {
			CloseHandle(true);
			
			// Only a handle that never opened is still Initializing here. An opened handle whose
			// CloseHandleImpl returned false stays Opened, and no warning is logged.
			if (State == HandleState.Initializing) {
				Logger.ZLogWarning($"Handle was disposed despite never being opened. Did a handle potentially linger?");
			}
		}

	}
}
