using _Absorber.Core.Network.Utils;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.Core.Network
{
    /// <summary>
    /// Network singleton: the one spawned (or scene-placed) NetworkBehaviour of type T. Unlike
    /// MonoBehaviourSingleton it never creates itself, since a network object must come from a
    /// prefab or the scene; Instance is null until one has woken.
    /// </summary>
    public class AbsorberNetworkSingleton<T> : SerializedNetworkBehaviour where T : SerializedNetworkBehaviour
    {
        /// <summary>
        /// One static field per closed generic type, so each T has its own instance.
        /// </summary>
        private static T _instance;

        public static T Instance => _instance;

        /// <summary>
        /// True once an instance has woken and until it is destroyed.
        /// </summary>
        public static bool Initialized => _instance != null;

        public static bool IsBuilt => _instance != null;

        /// <summary>
        /// Polls every frame until an instance has woken.
        /// </summary>
        public static UniTask UntilReadyAsync()
        {
            return UniTask.WaitUntil(() => Initialized);
        }

        public virtual void Awake()
        {
            if (_instance == null)
            {
                // The first object to wake claims the slot.
                _instance = this as T;
                return;
            }

            if (this != _instance)
            {
                Logger.Debug(this, $"Destroying duplicate network singleton {name} {typeof(T)}");
                Destroy(gameObject);
            }
        }

        public override void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
            base.OnDestroy();
        }

        #region Logger

        private static ILogger Logger => _loggerLazy.Value;
        private static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<AbsorberNetworkSingleton<T>>);

        #endregion
    }
}
