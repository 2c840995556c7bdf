// Stand-in for Unity's UnityEngine.XR.Management.XRManagerSettings: tries its loaders in order, keeps the first that initializes and
// starts/stops it. With no loader (no XR runtime here) initialization completes with no active loader.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.XR.Management
{
    public sealed class XRManagerSettings : ScriptableObject
    {
        [SerializeField]
        private List<XRLoader> m_Loaders = new List<XRLoader>();

        public IReadOnlyList<XRLoader> activeLoaders => m_Loaders;

        public XRLoader activeLoader { get; private set; }

        public bool isInitializationComplete { get; private set; }

        public bool TryAddLoader(XRLoader loader, int index = -1)
        {
            if (loader == null || m_Loaders.Contains(loader) || isInitializationComplete && activeLoader != null)
            {
                return false;
            }

            if (index < 0 || index >= m_Loaders.Count) m_Loaders.Add(loader);
            else m_Loaders.Insert(index, loader);
            return true;
        }

        public T ActiveLoaderAs<T>() where T : XRLoader => activeLoader as T;

        public void InitializeLoaderSync()
        {
            if (activeLoader != null)
            {
                Debug.LogWarning("XR Management has already initialized an active loader in this scene. Please make sure to stop all subsystems and deinitialize the active loader before initializing a new one.");
                return;
            }

            foreach (XRLoader loader in m_Loaders)
            {
                if (loader != null && loader.Initialize())
                {
                    activeLoader = loader;
                    break;
                }
            }

            isInitializationComplete = true;
        }

        public IEnumerator InitializeLoader()
        {
            // All loaders are tried within the coroutine's first step here, while XR Management's
            // coroutine waits a frame after each loader that fails.
            InitializeLoaderSync();
            yield break;
        }

        public void StartSubsystems()
        {
            if (isInitializationComplete && activeLoader != null)
            {
                activeLoader.Start();
            }
        }

        public void StopSubsystems()
        {
            if (isInitializationComplete && activeLoader != null)
            {
                activeLoader.Stop();
            }
        }

        public void DeinitializeLoader()
        {
            if (activeLoader != null)
            {
                StopSubsystems();
                activeLoader.Deinitialize();
                activeLoader = null;
            }

            isInitializationComplete = false;
        }
    }
}
