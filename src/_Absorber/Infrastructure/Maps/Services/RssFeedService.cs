/*
 * Wraps an RssFeedReceiver as a service. InitializeService builds the receiver from the definition
 * and subscribes to its data and failure events, and StartFeedRequests and StopRequests control
 * polling through a cancellation token source. Incoming data resets the failure count, marks the
 * feed available and is passed on through DataReceived while enabled; repeated failures mark it
 * unavailable. Availability and service state each raise their event only when the value actually
 * changes.
 */
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.RssFeed;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;

namespace _Absorber.Infrastructure.Maps.Services
{
    [UsedImplicitly]
    [AbsLog]
    public class RssFeedService : IService<RssFeedDefinition>
    {
        private RssFeedReceiver _receiver;
        private CancellationTokenSource _feedSource;
        /// <summary>
        /// Counts failures since the last received data; OnReceivedData resets it to zero.
        /// </summary>
        private int _failedAttempts;
        private const int MaxFailedAttempts = 5;

        private bool _isAvailable = true;

        #region Logger
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new(ZLog.GetLogger<RssFeedService>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only recreate the logger if it was already created (i.e., after a domain reload)
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<RssFeedService>);
        }
        
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        #endregion

        public RssFeedDefinition Definition { get; set; }

        public bool IsEnabled { get; set; } = true;

        public bool IsAvailable
        {
            get => _isAvailable;
            private set
            {
                // Returning early on equal values keeps AvailabilityChanged from firing on every
                // successful poll.
                if (value == _isAvailable)
                    return;
                _isAvailable  = value;
                AvailabilityChanged?.Invoke(value);
            }
        }
        
        public event System.Action<RssData> DataReceived;
        public event System.Action<bool> AvailabilityChanged;

        public UniTask InitializeService(RssFeedDefinition definition, CancellationToken token = default)
        {
            Definition = definition;
            _receiver = new RssFeedReceiver(definition.ServiceName, definition.Url,
                definition.IntervalMilliseconds);
            _receiver.ReceivedData += OnReceivedData;
            _receiver.FailedRequest += OnRequestFailed;
            return UniTask.CompletedTask;
        }

        private void OnReceivedData(RssData data)
        {
            _failedAttempts = 0;
            IsAvailable = true;
            // Disabling only mutes DataReceived; availability and the failure count still update.
            if (IsEnabled)
                DataReceived?.Invoke(data);
        }

        private void OnRequestFailed()
        {
            _failedAttempts++;
            // The test is strictly greater, so failures one to five keep the feed available, and
            // the sixth in a row sets IsAvailable false and fires AvailabilityChanged once.
            if (_failedAttempts > MaxFailedAttempts)
                IsAvailable = false;
        }

        public void StartFeedRequests()
        {
            // Cancelling the previous token before creating a new one leaves only the latest
            // RequestFeed call with an uncancelled token; before InitializeService, _receiver is
            // null and nothing is requested.
            _feedSource?.Cancel();
            _feedSource = new CancellationTokenSource();
            _receiver?.RequestFeed(_feedSource.Token);
        }

        public void StopRequests()
        {
            _feedSource?.Cancel();
            _feedSource = null;
        }

        #region IService

        public int Priority { get; set; }
        private ServiceState _state;

        public ServiceState State
        {
            get => _state;
            set
            {
                // Equal values return early, so StateChanged, which reports Definition with the
                // new state, fires only on a change.
                if (value == _state)
                    return;

                _state = value;
                StateChanged?.Invoke(Definition, _state);
            }
        }
        
        public event System.Action<ServiceDefinition, ServiceState> StateChanged;

        #endregion
    }
}
