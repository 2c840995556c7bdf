/*
 * Base for the multi-user sub-services: it tracks a running and started lifecycle, passes incoming
 * commands to handlers that derived types register, and issues and checks six-digit session ids.
 * Derived types register their handlers in InitializeCommandHandlers, which the base constructor
 * calls. StartSubService and StopSubService drive the virtual Start and Stop, which raise Started
 * and Stopped. Shared objects are read through the owning MultiUserService on each access, except
 * the serialization provider, which is fetched once and cached.
 */
using System.Collections.Generic;
using CalriNia.Services.MultiUser.FileSharing;
using CalriNia.Services.MultiUser.SubServices.SessionHandler;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.Serialization;
using System;
using System.Security.Cryptography;
using Cysharp.Threading.Tasks;

namespace CalriNia.Services.MultiUser.SubServices
{
    public abstract class BaseSubService
    {
        public abstract bool UsesUnreliableChannel { get; }
        public int Index { get; set; }

        public bool IsRunning { get; private set; }

        protected NetworkReferenceRegistry NetworkReferenceRegistry => Service.NetworkReferenceRegistry;
        protected ICalnoDexSettingsProvider SettingsProvider => Service.SettingsProvider;
        protected BaseFileSharingSubService FileSharing => Service.FileSharing;
        protected ControllerSharingSubService ControllerSharing => Service.ControllerSharing;
        protected ConnectionState ConnectionState => Service.ConnectionState;

        public bool IsStarted { get; protected set; }

        /// <summary>
        /// Both events start with empty handlers, so invoking them never meets null.
        /// </summary>
        public event Action<BaseSubService> Started = _ => { };
        public event Action<BaseSubService> Stopped = _ => { };


        public readonly MultiUserService Service;

        // Incoming commands
        private readonly Dictionary<int, BaseInCommand> _incomingCommandMap = new Dictionary<int, BaseInCommand>();

        private int _minSessionId => 100000;
        private int _maxSessionId => 999999;

        private BinarySerializationProvider _serializer;
        protected BinarySerializationProvider SerializationProvider
        {
            get
            {
                if (_serializer == null)
                    _serializer = Service.GetSerializationProvider();

                return _serializer;
            }
        }

        protected MultiUserModel MultiUserModel => Service.MultiUserModel;

        protected MultiUserRole Role => Service.Role;

        #region Constructors

        protected BaseSubService(MultiUserService service)
        {
            Service = service;
            // A virtual call from the base constructor means an override runs before the derived
            // constructor body, so it can't rely on anything that body sets.
            InitializeCommandHandlers();
        }

        #endregion Constructors

        protected virtual void InitializeCommandHandlers()
        {
        }

        protected void OnStarted(BaseSubService subService)
        {
            IsStarted = true;
            Started?.Invoke(subService);
        }

        protected void OnStopped()
        {
            IsStarted = false;
            IsRunning = false;
            // IsStarted and IsRunning are cleared at once on the calling thread, but Stopped is
            // raised later on the main thread.
            DoOnMainThread(() =>
            {
                Stopped?.Invoke(this);
            });
        }

        protected void AddCommand(BaseInCommand command)
        {
            // Keyed by the command value as an int; registering the same value twice throws from
            // Dictionary.Add.
            _incomingCommandMap.Add(Convert.ToInt32(command.CommandValue), command);
        }

        public void ExecuteIncomingCommand(BaseInCommand command)
        {
            if (!IsRunning)
            {
                Service.DebugLogWarning("Service is not running -> Ignored!");
                return;
            }

            try
            {
                var serializer = SerializationProvider;
                // Consumes the first byte of the payload as the handler key, and the handler then
                // reads the rest of the same segment. A key with no handler is dropped without a
                // log.
                byte commandIndex = serializer.ReadByte(ref command.Bytes);

                if (_incomingCommandMap.TryGetValue(commandIndex, out var localCommand))
                {
                    Service.RunOnMainThread(() => localCommand.CommandAction(serializer, command));
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Rethrown rather than logged, so the general catch below does not absorb a thread
                // abort.
                throw;
            }
            catch (Exception ex)
            {
                Service.DebugLogException(ex);
            }
        }

        public void StartSubService()
        {
            IsRunning = true;
            Start();
        }

        public void StopSubService()
        {
            if (!IsRunning || !IsStarted)
                return;

            Stop();

            // Covers an overridden Stop that doesn't call OnStopped, so the flags are still
            // cleared and Stopped still fires.
            if (IsRunning || IsStarted)
                OnStopped();
        }

        protected virtual void Start()
        {
            OnStarted(this);
        }

        protected virtual void Stop()
        {
            OnStopped();
        }

        public string CreateSessionId()
        {
            int min = _minSessionId;
            int max = _maxSessionId;

            int sessionId = NextRandomInt(min, max);

            return sessionId.ToString();
        }

        private static int NextRandomInt(int min, int max)
        {
            uint range = (uint)(max - min);
            // Rejection sampling: limit is the largest multiple of range not above uint.MaxValue,
            // so value % range is unbiased. For 100000 and 999999, range is 899999, uint.MaxValue
            // % range is 172067 and limit is 4294795228; any draw at or above that is redrawn.
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            var buffer = new byte[4];

            using (var rng = RandomNumberGenerator.Create())
            {
                uint value;
                do
                {
                    rng.GetBytes(buffer);
                    value = BitConverter.ToUInt32(buffer, 0);
                } while (value >= limit);

                // max is excluded, so results run from 100000 to 999998.
                return (int)(min + value % range);
            }
        }

        public bool IsValidSessionId(string sessionId)
        {
            if (!int.TryParse(sessionId, out int sessionIdInt))
                return false;

            int min = _minSessionId;
            int max = _maxSessionId;

            // Both ends are inclusive; non-numeric text, including null, fails TryParse and
            // returns false.
            return sessionIdInt >= min && sessionIdInt <= max;
        }

        protected void DoOnMainThread(Action action)
        {
            Service.RunOnMainThread(action);
        }

        protected void OnClientDisplayNameChanged(User user)
        {
            DoOnMainThread(() =>
            {
                Service.OnClientDisplayNameChanged(user);
            }
           );
        }
    }
}
