using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService;
using System;

namespace CalriNia.Services.SpatialAwarenessService.BarCodeService
{
    public class CalriNiaBarCodeService : BaseVeldeLinService, ICalriNiaBarCodeService
    {
        #region Private Members        
        private IBarCodeTracker _barCodeTracker;
        private IBarCodeTrackerConfiguration _barCodeTrackerConfiguration;
        #endregion

        #region Public Properties
        /// <summary>
        /// State of the <see cref="IBarCodeTracker"/>.
        /// </summary>
        public QRTrackerState TrackerState
        {
            get
            {
                // Without a tracker the state reads NotReady, including after a null configuration
                // was passed to Initialize.
                if (this._barCodeTracker != null)
                {
                    return this._barCodeTracker.State;
                }
                return QRTrackerState.NotReady;
            }
        }
        /// <summary>
        /// State of the internal Bar Code Service.
        /// </summary>
        public QRServiceState State
        {
            get => _state;
            private set
            {
                this._state = value;
                // Every assignment raises OnStateChanged, even when the value is unchanged.
                this.OnStateChanged?.Invoke(this, new BarCodeServiceStatusEventArgs(value, this.TrackerState));
            }
        }
        private QRServiceState _state = QRServiceState.NotReady;

        /// <summary>
        /// Event reporting the state of the internal <see cref="IBarCodeTracker"/>.
        /// </summary>
        public event EventHandler<BarCodeServiceStatusEventArgs> OnStateChanged;
        /// <summary>
        /// Event reporting a found bar code.
        /// </summary>
        public event EventHandler<BarCodeTrackingEventArgs> OnCodeFound;
        /// <summary>
        /// Event reporting a lost bar code.
        /// </summary>
        public event EventHandler<BarCodeTrackingEventArgs> OnCodeLost;
        #endregion

        #region Processes
        public CalriNiaBarCodeService(CalriNiaBarCodeServiceConfiguration configurationProfile, Type appServiceInterfaceType)
                                       : base(configurationProfile, appServiceInterfaceType)
        { }

        public void Initialize(IBarCodeTrackerConfiguration barCodeTrackerConfiguration)
        {
            if (barCodeTrackerConfiguration != null)
            {
                _barCodeTrackerConfiguration = barCodeTrackerConfiguration;
                _barCodeTracker = (IBarCodeTracker)Activator.CreateInstance(_barCodeTrackerConfiguration.QRTracker);

                // The tracker reports its state through this callback, which is mapped to the
                // service state below.
                _barCodeTracker.Initialize(barCodeTrackerConfiguration.BarCodeObjectPrefab, this.OnQRTrackerStateChanged);
            }
            else
            {
                // Raises OnStateChanged with NotInitialized, yet the call still ends by reporting
                // successful initialization.
                State = QRServiceState.NotInitialized;
            }
            OnInitializationCompletedSuccessfully();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Event listener for events when the state of the <see cref="IBarCodeTracker"/> changes.
        /// </summary>
        /// <param name="sender">The object sending the event. Not used.</param>
        /// <param name="statusEventArgs">The data of the event.</param>
        private void OnQRTrackerStateChanged(object sender, BarCodeTrackerStatusEventArgs statusEventArgs)
        {
            switch (statusEventArgs.TrackerState)
            {
                case QRTrackerState.Ready:
                {
                    State = QRServiceState.Ready;
                    break;
                }
                // Unsupported or failed trackers map to NotStarted; NotInitialized and any
                // unlisted value map to NotReady.
                case QRTrackerState.NotSupported:
                case QRTrackerState.UnknownError:
                {
                    State = QRServiceState.NotStarted;
                    break;
                }
                case QRTrackerState.NotInitialized:
                default:
                {
                    State = QRServiceState.NotReady;
                    break;
                }
            }
            // The State assignment above already raised OnStateChanged with this service as
            // sender; this second event carries the tracker's sender, so listeners get two events
            // per change.
            BarCodeServiceStatusEventArgs args = new BarCodeServiceStatusEventArgs(State, statusEventArgs.TrackerState);
            this.OnStateChanged?.Invoke(sender, args);
        }

        /// <summary>
        /// Forwards a found bar code from the <see cref="IBarCodeTracker"/> to the current listeners.
        /// </summary>
        private void ForwardCodeFound(object sender, BarCodeTrackingEventArgs args)
        {
            this.OnCodeFound?.Invoke(sender, args);
        }

        /// <summary>
        /// Forwards a lost bar code from the <see cref="IBarCodeTracker"/> to the current listeners.
        /// </summary>
        private void ForwardCodeLost(object sender, BarCodeTrackingEventArgs args)
        {
            this.OnCodeLost?.Invoke(sender, args);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Begins tracking Bar Codes in the user's environment.
        /// </summary>
        public void StartTracking()
        {
            if (_barCodeTracker == null)
            {
                UnityEngine.Debug.LogError("QR Service not initialized!");
                State = QRServiceState.NotReady;
                return;
            }

            // Removing before adding keeps repeated calls from subscribing the same handlers
            // twice.
            this._barCodeTracker.OnCodeFound -= this.ForwardCodeFound;
            this._barCodeTracker.OnCodeLost -= this.ForwardCodeLost;

            // The forwarding methods read OnCodeFound and OnCodeLost on each event, so handlers
            // added later are reached as well.
            this._barCodeTracker.OnCodeFound += this.ForwardCodeFound;
            this._barCodeTracker.OnCodeLost += this.ForwardCodeLost;

            _barCodeTracker.StartTracking();
        }
        
        /// <summary>
        /// Stops tracking Bar Codes in the user's environment.
        /// </summary>
        public void StopTracking()
        {
            if (_barCodeTracker == null)
            {
                UnityEngine.Debug.LogError("QR Service not initialized!");
                State = QRServiceState.NotReady;
                return;
            }

            // Handlers are detached before the tracker stops, so nothing is forwarded from the
            // stopping tracker.
            this._barCodeTracker.OnCodeFound -= this.ForwardCodeFound;
            this._barCodeTracker.OnCodeLost -= this.ForwardCodeLost;

            _barCodeTracker.StopTracking();
        }
        #endregion
    }
}
