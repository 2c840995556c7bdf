/*
 * Re-raises this object's trigger and collision enter and exit callbacks as public UnityEvents
 * that other components can subscribe to, and logs each one at debug level. The logger is a static
 * lazy value, so all instances share one logger, created on its first use.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.App.Utility {
    [AbsLog]
    public class UnityPassthroughEvents : SerializedMonoBehaviour {
        [SerializeField] bool showDebug;

        public UnityEvent<Collider> TriggerEnter = new UnityEvent<Collider>();
        public UnityEvent<Collider> TriggerExit = new UnityEvent<Collider>();
        public UnityEvent<Collision> CollisionEnter = new UnityEvent<Collision>();
        public UnityEvent<Collision> CollisionExit = new UnityEvent<Collision>();

        static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<UnityPassthroughEvents>());
        static ILogger Logger => _loggerLazy.Value;

        private void OnTriggerEnter(Collider other) {
            TriggerEnter.Invoke(other);
            Logger.Debug(this, $"Trigger Enter Event!\n{other}");
        }
        private void OnTriggerExit(Collider other) {
            TriggerExit.Invoke(other);
            Logger.Debug(this, $"Trigger Exit Event!\n{other}");
        }
        private void OnCollisionEnter(Collision collision) {
            CollisionEnter.Invoke(collision);
            Logger.Debug(this, $"Collision Enter Event!\n{collision}");
        }
        private void OnCollisionExit(Collision collision) {
            CollisionExit.Invoke(collision);
            Logger.Debug(this, $"Collision Exit Event!\n{collision}");
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void OnRuntimeInitializeOnLoadMethod() {
            // After a scene loads, a logger that was already created is dropped by replacing the
            // Lazy, so the next log call fetches a new one from ZLog.
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<UnityPassthroughEvents>());
        }
    }
}
