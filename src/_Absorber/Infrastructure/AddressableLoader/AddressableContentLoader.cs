/*
 * Instantiates one addressable prefab under a parent, tracks whether it loaded, and releases it on
 * unload. Both LoadContent overloads start Addressables.InstantiateAsync, store the handle and
 * pass it to Load, which subscribes OnContentLoaded. On success that callback sets IsLoaded and
 * raises Loaded; otherwise it raises Failed with the operation's exception. Unload, which Dispose
 * also calls, releases the stored instance and clears IsLoaded, after which another load is
 * accepted.
 */
using System;
using _Absorber.Infrastructure.Extensions.AsyncOperation;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.AddressableLoader
{
    [AbsLog]
    public class AddressableContentLoader : MonoBehaviour, IDisposable
    {
        public bool IsLoaded { get; private set; }
        
        public event Action<AsyncOperationHandle> Loaded;
        public event Action<Exception> Failed;
        
        private AsyncOperationHandle _contentHandle;
        
        /// <summary>
        /// Returns null without starting anything once content has loaded. The handle is bound
        /// through origin's Parent.
        /// </summary>
        public AsyncOperationHandle? LoadContent(AssetReference address, InstantiationParameters origin)
        {
            if (IsLoaded)
                return null;

            // The final true is trackHandle, which lets the instance be released later through
            // Addressables.Release.
            _contentHandle = Addressables.InstantiateAsync(address, origin, true);
            return Load(_contentHandle,origin.Parent);
        }

        public AsyncOperationHandle? LoadContent(AssetReference address, Transform parent)
        {
            if (IsLoaded)
                return null;

            if (address == null)
            {
                Logger.Warning(this, "Failed to load content because provided address was null");
                return null;
            }
            
            // instantiateInWorldSpace is false, so the prefab keeps its local transform relative
            // to parent; the last argument tracks the handle.
            _contentHandle = Addressables.InstantiateAsync(address, parent, false, true);
            return Load(_contentHandle, parent);
        }

        private AsyncOperationHandle Load(AsyncOperationHandle handle, Component parent)
        {
            // Subscribed before the handle is returned, so completion reaches OnContentLoaded even
            // if the caller also awaits the handle.
            handle.Completed += OnContentLoaded;
            handle.BindTo(parent.gameObject);
            return handle;
        }

        private void OnContentLoaded(AsyncOperationHandle handle)
        {
            // Unsubscribed so the handle keeps no reference back to this loader.
            handle.Completed -= OnContentLoaded;

            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                IsLoaded = true;
                Loaded?.Invoke(handle);
            }
            else
            {
                ReleaseOnFailureToLoad(handle);
            }
        }

        private void ReleaseOnFailureToLoad(AsyncOperationHandle handle)
        {
            IsLoaded = false;
            Failed?.Invoke(handle.OperationException);
            Logger.Error(this, "Failed to load addressable, releasing memory");
        }

        public void Dispose() => Unload();

        public void Unload()
        {
            // IsValid is false for the default handle when nothing was ever loaded, so Unload then
            // only clears IsLoaded.
            if (_contentHandle.IsValid() && _contentHandle.Result != null)
            {
                Addressables.Release(_contentHandle);
            }

            IsLoaded = false;
        }
        
                private static System.Lazy<ILogger> _loggerLazy = new(() => Core.Extensions.Logging.ZLog.GetLogger<AddressableContentLoader>());
        private static ILogger Logger => _loggerLazy.Value;
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Recreated each play session for the same reason as in other classes that use this
            // logger pattern.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => Core.Extensions.Logging.ZLog.GetLogger<AddressableContentLoader>());
        }
    }
}
