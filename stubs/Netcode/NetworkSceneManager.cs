// Stand-in for Unity.Netcode.NetworkSceneManager (Netcode for GameObjects): the server loads and unloads scenes through
// Unity's SceneManager; every client in this process completes with it, and the scene's NetworkObjects are spawned.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public class NetworkSceneManager
    {
        public delegate void SceneEventDelegate(SceneEvent sceneEvent);

        public delegate void OnLoadDelegateHandler(ulong clientId, string sceneName, LoadSceneMode loadSceneMode, AsyncOperation asyncOperation);

        public delegate void OnUnloadDelegateHandler(ulong clientId, string sceneName, AsyncOperation asyncOperation);

        public delegate void OnSynchronizeDelegateHandler(ulong clientId);

        public delegate void OnEventCompletedDelegateHandler(string sceneName, LoadSceneMode loadSceneMode, List<ulong> clientsCompleted, List<ulong> clientsTimedOut);

        public delegate void OnLoadCompleteDelegateHandler(ulong clientId, string sceneName, LoadSceneMode loadSceneMode);

        public delegate void OnUnloadCompleteDelegateHandler(ulong clientId, string sceneName);

        public delegate void OnSynchronizeCompleteDelegateHandler(ulong clientId);

        public delegate bool VerifySceneBeforeLoadingDelegateHandler(int sceneIndex, string sceneName, LoadSceneMode loadSceneMode);

        public event SceneEventDelegate OnSceneEvent;

        public event OnLoadDelegateHandler OnLoad;

        public event OnUnloadDelegateHandler OnUnload;

        public event OnSynchronizeDelegateHandler OnSynchronize;

        public event OnEventCompletedDelegateHandler OnLoadEventCompleted;

        public event OnEventCompletedDelegateHandler OnUnloadEventCompleted;

        public event OnLoadCompleteDelegateHandler OnLoadComplete;

        public event OnUnloadCompleteDelegateHandler OnUnloadComplete;

        public event OnSynchronizeCompleteDelegateHandler OnSynchronizeComplete;

        public VerifySceneBeforeLoadingDelegateHandler VerifySceneBeforeLoading;

        public bool ActiveSceneSynchronizationEnabled { get; set; }

        public LoadSceneMode ClientSynchronizationMode { get; private set; } = LoadSceneMode.Single;

        private readonly NetworkManager m_NetworkManager;
        private bool m_EventInProgress;

        internal NetworkSceneManager(NetworkManager networkManager)
        {
            m_NetworkManager = networkManager;
        }

        public void SetClientSynchronizationMode(LoadSceneMode mode) => ClientSynchronizationMode = mode;

        public SceneEventProgressStatus LoadScene(string sceneName, LoadSceneMode loadSceneMode)
        {
            var status = CheckCanStart();
            if (status != SceneEventProgressStatus.Started)
                return status;
            if (VerifySceneBeforeLoading != null && !VerifySceneBeforeLoading(-1, sceneName, loadSceneMode))
                return SceneEventProgressStatus.SceneFailedVerification;

            AsyncOperation operation;
            try
            {
                operation = SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return SceneEventProgressStatus.InvalidSceneName;
            }
            if (operation == null)
                return SceneEventProgressStatus.InvalidSceneName;

            m_EventInProgress = true;
            var clients = m_NetworkManager.ConnectedClientsIds.ToList();
            RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.Load, SceneName = sceneName, LoadSceneMode = loadSceneMode, AsyncOperation = operation, ClientId = NetworkManager.ServerClientId });
            OnLoad?.Invoke(NetworkManager.ServerClientId, sceneName, loadSceneMode, operation);
            void Completed(AsyncOperation op)
            {
                m_EventInProgress = false;
                var scene = SceneManager.GetSceneByName(sceneName);
                if (m_NetworkManager.IsServer)
                    m_NetworkManager.SpawnManager.SpawnSceneObjects(scene);
                foreach (var clientId in clients.Count == 0 ? new List<ulong> { NetworkManager.ServerClientId } : clients)
                {
                    RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.LoadComplete, SceneName = sceneName, LoadSceneMode = loadSceneMode, Scene = scene, ClientId = clientId });
                    OnLoadComplete?.Invoke(clientId, sceneName, loadSceneMode);
                }
                RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.LoadEventCompleted, SceneName = sceneName, LoadSceneMode = loadSceneMode, Scene = scene, ClientsThatCompleted = clients, ClientsThatTimedOut = new List<ulong>() });
                OnLoadEventCompleted?.Invoke(sceneName, loadSceneMode, clients, new List<ulong>());
            }
            if (operation.isDone)
                Completed(operation);
            else
                operation.completed += Completed;
            return SceneEventProgressStatus.Started;
        }

        public SceneEventProgressStatus UnloadScene(Scene scene)
        {
            var status = CheckCanStart();
            if (status != SceneEventProgressStatus.Started)
                return status;
            if (!scene.IsValid() || !scene.isLoaded)
                return SceneEventProgressStatus.SceneNotLoaded;

            var sceneName = scene.name;
            m_NetworkManager.SpawnManager.DespawnInScene(scene);
            var operation = SceneManager.UnloadSceneAsync(scene);
            if (operation == null)
                return SceneEventProgressStatus.SceneNotLoaded;

            m_EventInProgress = true;
            var clients = m_NetworkManager.ConnectedClientsIds.ToList();
            RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.Unload, SceneName = sceneName, AsyncOperation = operation, ClientId = NetworkManager.ServerClientId });
            OnUnload?.Invoke(NetworkManager.ServerClientId, sceneName, operation);
            void Completed(AsyncOperation op)
            {
                m_EventInProgress = false;
                foreach (var clientId in clients.Count == 0 ? new List<ulong> { NetworkManager.ServerClientId } : clients)
                {
                    RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.UnloadComplete, SceneName = sceneName, ClientId = clientId });
                    OnUnloadComplete?.Invoke(clientId, sceneName);
                }
                RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.UnloadEventCompleted, SceneName = sceneName, ClientsThatCompleted = clients, ClientsThatTimedOut = new List<ulong>() });
                OnUnloadEventCompleted?.Invoke(sceneName, LoadSceneMode.Additive, clients, new List<ulong>());
            }
            if (operation.isDone)
                Completed(operation);
            else
                operation.completed += Completed;
            return SceneEventProgressStatus.Started;
        }

        private SceneEventProgressStatus CheckCanStart()
        {
            if (!m_NetworkManager.IsServer)
                return SceneEventProgressStatus.ServerOnlyAction;
            if (!m_NetworkManager.NetworkConfig.EnableSceneManagement)
                return SceneEventProgressStatus.SceneManagementNotEnabled;
            if (m_EventInProgress)
                return SceneEventProgressStatus.SceneEventInProgress;
            return SceneEventProgressStatus.Started;
        }

        /// <summary>A client that connected is synchronized with the server's scenes at once (they are the same scenes here).</summary>
        internal void RaiseSynchronizeComplete(ulong clientId)
        {
            OnSynchronize?.Invoke(clientId);
            RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.SynchronizeComplete, ClientId = clientId });
            OnSynchronizeComplete?.Invoke(clientId);
        }

        private void RaiseSceneEvent(SceneEvent sceneEvent) => OnSceneEvent?.Invoke(sceneEvent);
    }
}
