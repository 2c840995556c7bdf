// Stand-in for Unity.Netcode.NetworkSceneManager (Netcode for GameObjects): the server loads and unloads scenes through
// Unity's SceneManager and its clients follow: each loads (unloads) the scene and reports back; the event completes once
// the server and every client are done, and the scene's NetworkObjects are spawned on the server and then on the clients.
// A joining client first loads the scenes the server has loaded.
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

        /// <summary>
        /// The value is only stored here and nothing in this stub reads it. Netcode for GameObjects
        /// synchronizes the server's active scene to clients when this is enabled.
        /// </summary>
        public bool ActiveSceneSynchronizationEnabled { get; set; }

        public LoadSceneMode ClientSynchronizationMode { get; private set; } = LoadSceneMode.Single;

        private readonly NetworkManager m_NetworkManager;
        private SceneEventProgress m_Event;

        /// <summary>A load or unload under way on the server: the clients it waits for and those done.</summary>
        private sealed class SceneEventProgress
        {
            public SceneEventType Type;
            public string SceneName;
            public LoadSceneMode Mode;
            public Scene Scene;
            public List<ulong> Clients;
            public HashSet<ulong> Pending;
            public readonly List<ulong> Completed = new List<ulong>();
            public readonly List<ulong> TimedOut = new List<ulong>();
            public bool LocalDone;
        }

        internal NetworkSceneManager(NetworkManager networkManager)
        {
            m_NetworkManager = networkManager;
        }

        /// <summary>
        /// The mode is only stored, and LoadForSynchronize always loads the server's scenes
        /// additively. In Netcode for GameObjects this mode decides how a joining client loads
        /// those scenes, and Single may replace the scenes the client already has.
        /// </summary>
        public void SetClientSynchronizationMode(LoadSceneMode mode) => ClientSynchronizationMode = mode;

        public SceneEventProgressStatus LoadScene(string sceneName, LoadSceneMode loadSceneMode)
        {
            var status = CheckCanStart();
            if (status != SceneEventProgressStatus.Started)
                return status;
            // Netcode for GameObjects passes the scene's build index as the first argument, but
            // this stub always passes -1. Netcode also runs the check on each client, while
            // ReceiveOnClient and LoadForSynchronize here load without it.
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

            var progress = Begin(SceneEventType.Load, sceneName, loadSceneMode);
            RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.Load, SceneName = sceneName, LoadSceneMode = loadSceneMode, AsyncOperation = operation, ClientId = NetworkManager.ServerClientId });
            OnLoad?.Invoke(NetworkManager.ServerClientId, sceneName, loadSceneMode, operation);
            void Completed(AsyncOperation op)
            {
                progress.Scene = SceneManager.GetSceneByName(sceneName);
                if (m_NetworkManager.IsServer)
                    m_NetworkManager.SpawnManager.SpawnSceneObjects(progress.Scene);
                foreach (var clientId in LocalClients(progress))
                    ClientDone(progress, clientId);
                progress.LocalDone = true;
                TryFinish(progress);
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

            var progress = Begin(SceneEventType.Unload, sceneName, LoadSceneMode.Additive);
            RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.Unload, SceneName = sceneName, AsyncOperation = operation, ClientId = NetworkManager.ServerClientId });
            OnUnload?.Invoke(NetworkManager.ServerClientId, sceneName, operation);
            void Completed(AsyncOperation op)
            {
                foreach (var clientId in LocalClients(progress))
                    ClientDone(progress, clientId);
                progress.LocalDone = true;
                TryFinish(progress);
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
            if (m_Event != null)
                return SceneEventProgressStatus.SceneEventInProgress;
            return SceneEventProgressStatus.Started;
        }

        /// <summary>Starts an event on the server and tells the remote clients to follow.</summary>
        private SceneEventProgress Begin(SceneEventType type, string sceneName, LoadSceneMode mode)
        {
            var remotes = m_NetworkManager.Observers.ToList();
            m_Event = new SceneEventProgress
            {
                Type = type, SceneName = sceneName, Mode = mode, Clients = m_NetworkManager.ConnectedClientsIds.ToList(), Pending = new HashSet<ulong>(remotes)
            };
            foreach (var clientId in remotes)
                SendEvent(clientId, type, sceneName, mode);
            return m_Event;
        }

        /// <summary>The clients of this process (the host's own, or the server itself when it has none).</summary>
        private static List<ulong> LocalClients(SceneEventProgress progress)
        {
            var local = progress.Clients.Where(id => !progress.Pending.Contains(id) && !progress.Completed.Contains(id)).ToList();
            return local.Count == 0 && progress.Clients.Count == 0 ? new List<ulong> { NetworkManager.ServerClientId } : local;
        }

        private void ClientDone(SceneEventProgress progress, ulong clientId)
        {
            if (progress.Clients.Contains(clientId))
                progress.Completed.Add(clientId);
            if (progress.Type == SceneEventType.Load)
            {
                RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.LoadComplete, SceneName = progress.SceneName, LoadSceneMode = progress.Mode, Scene = progress.Scene, ClientId = clientId });
                OnLoadComplete?.Invoke(clientId, progress.SceneName, progress.Mode);
            }
            else
            {
                RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.UnloadComplete, SceneName = progress.SceneName, ClientId = clientId });
                OnUnloadComplete?.Invoke(clientId, progress.SceneName);
            }
        }

        /// <summary>Once the server and every client are done, the event completes here and on the clients.</summary>
        private void TryFinish(SceneEventProgress progress)
        {
            if (!progress.LocalDone || progress.Pending.Count > 0 || m_Event != progress)
                return;
            m_Event = null;
            foreach (var clientId in m_NetworkManager.Observers)
                SendEvent(clientId, progress.Type == SceneEventType.Load ? SceneEventType.LoadEventCompleted : SceneEventType.UnloadEventCompleted,
                    progress.SceneName, progress.Mode, progress.Completed, progress.TimedOut);
            RaiseEventCompleted(progress.Type == SceneEventType.Load, progress.SceneName, progress.Mode, progress.Scene, progress.Completed, progress.TimedOut);
        }

        private void RaiseEventCompleted(bool load, string sceneName, LoadSceneMode mode, Scene scene, List<ulong> completed, List<ulong> timedOut)
        {
            if (load)
            {
                RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.LoadEventCompleted, SceneName = sceneName, LoadSceneMode = mode, Scene = scene, ClientsThatCompleted = completed, ClientsThatTimedOut = timedOut });
                OnLoadEventCompleted?.Invoke(sceneName, mode, completed, timedOut);
            }
            else
            {
                RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.UnloadEventCompleted, SceneName = sceneName, ClientsThatCompleted = completed, ClientsThatTimedOut = timedOut });
                OnUnloadEventCompleted?.Invoke(sceneName, LoadSceneMode.Additive, completed, timedOut);
            }
        }

        /// <summary>[event type][scene name][mode][clients that completed][clients that timed out].</summary>
        private void SendEvent(ulong clientId, SceneEventType type, string sceneName, LoadSceneMode mode, List<ulong> completed = null, List<ulong> timedOut = null)
        {
            m_NetworkManager.Send(clientId, NetworkManager.MessageType.SceneEvent, w =>
            {
                w.WriteRaw(type);
                w.WriteValueSafe(sceneName);
                w.WriteRaw(mode);
                foreach (var list in new[] { completed ?? new List<ulong>(), timedOut ?? new List<ulong>() })
                {
                    w.WriteRaw(list.Count);
                    foreach (var id in list)
                        w.WriteRaw(id);
                }
            });
        }

        private static (SceneEventType type, string sceneName, LoadSceneMode mode, List<ulong> completed, List<ulong> timedOut) ReadEvent(FastBufferReader reader)
        {
            var type = reader.ReadRaw<SceneEventType>();
            reader.ReadValueSafe(out string sceneName);
            var mode = reader.ReadRaw<LoadSceneMode>();
            var lists = new List<ulong>[2];
            for (var l = 0; l < 2; l++)
            {
                lists[l] = new List<ulong>();
                var count = reader.ReadRaw<int>();
                for (var i = 0; i < count; i++)
                    lists[l].Add(reader.ReadRaw<ulong>());
            }
            return (type, sceneName, mode, lists[0], lists[1]);
        }

        /// <summary>A client reports it has loaded or unloaded the scene of the event under way.</summary>
        internal void ReceiveOnServer(FastBufferReader reader, ulong clientId)
        {
            var sceneEvent = ReadEvent(reader);
            var progress = m_Event;
            if (progress == null || progress.SceneName != sceneEvent.sceneName || !progress.Pending.Remove(clientId))
                return;
            ClientDone(progress, clientId);
            TryFinish(progress);
        }

        /// <summary>A client that joins while a load is under way (its scene not in the synchronize) follows that load too.</summary>
        internal void OnClientJoined(ulong clientId)
        {
            var progress = m_Event;
            if (progress == null || progress.Type != SceneEventType.Load || progress.LocalDone || progress.Clients.Contains(clientId))
                return;
            progress.Clients.Add(clientId);
            progress.Pending.Add(clientId);
            SendEvent(clientId, SceneEventType.Load, progress.SceneName, progress.Mode);
        }

        /// <summary>A client that leaves is no longer waited for.</summary>
        internal void OnClientLeft(ulong clientId)
        {
            var progress = m_Event;
            if (progress == null || !progress.Pending.Remove(clientId))
                return;
            // A client only ends up in TimedOut by disconnecting. Netcode for GameObjects also
            // moves clients that exceed NetworkConfig.LoadSceneTimeOut here, but this stub has no
            // timeout. One client that never reports back keeps m_Event set, so every later
            // LoadScene or UnloadScene returns SceneEventInProgress.
            progress.TimedOut.Add(clientId);
            TryFinish(progress);
        }

        /// <summary>A client follows the server's load or unload, reports back, and hears when the event has completed.</summary>
        internal void ReceiveOnClient(FastBufferReader reader)
        {
            var sceneEvent = ReadEvent(reader);
            var local = m_NetworkManager.LocalClientId;
            var name = sceneEvent.sceneName;
            switch (sceneEvent.type)
            {
                case SceneEventType.Load:
                    var loaded = SceneManager.GetSceneByName(name);
                    var operation = loaded.IsValid() && loaded.isLoaded && sceneEvent.mode == LoadSceneMode.Additive ? null : SceneManager.LoadSceneAsync(name, sceneEvent.mode);
                    RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.Load, SceneName = name, LoadSceneMode = sceneEvent.mode, AsyncOperation = operation, ClientId = local });
                    OnLoad?.Invoke(local, name, sceneEvent.mode, operation);
                    Follow(operation, () =>
                    {
                        RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.LoadComplete, SceneName = name, LoadSceneMode = sceneEvent.mode, Scene = SceneManager.GetSceneByName(name), ClientId = local });
                        OnLoadComplete?.Invoke(local, name, sceneEvent.mode);
                        SendEvent(NetworkManager.ServerClientId, SceneEventType.LoadComplete, name, sceneEvent.mode);
                    });
                    break;
                case SceneEventType.Unload:
                    var scene = SceneManager.GetSceneByName(name);
                    var unloading = scene.IsValid() && scene.isLoaded ? SceneManager.UnloadSceneAsync(scene) : null;
                    RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.Unload, SceneName = name, AsyncOperation = unloading, ClientId = local });
                    OnUnload?.Invoke(local, name, unloading);
                    Follow(unloading, () =>
                    {
                        RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.UnloadComplete, SceneName = name, ClientId = local });
                        OnUnloadComplete?.Invoke(local, name);
                        SendEvent(NetworkManager.ServerClientId, SceneEventType.UnloadComplete, name, sceneEvent.mode);
                    });
                    break;
                case SceneEventType.LoadEventCompleted:
                case SceneEventType.UnloadEventCompleted:
                    RaiseEventCompleted(sceneEvent.type == SceneEventType.LoadEventCompleted, name, sceneEvent.mode, SceneManager.GetSceneByName(name), sceneEvent.completed, sceneEvent.timedOut);
                    break;
            }
        }

        /// <summary>Runs done once the operation has finished; the messages after it wait until then.</summary>
        private void Follow(AsyncOperation operation, Action done)
        {
            if (operation == null || operation.isDone)
            {
                done();
                return;
            }
            m_NetworkManager.BeginBusy();
            operation.completed += _ =>
            {
                if (!m_NetworkManager.IsListening)
                    return;
                m_NetworkManager.EndBusy();
                done();
            };
        }

        /// <summary>The scenes a joining client is to have: every scene loaded on the server.</summary>
        internal void WriteSynchronize(FastBufferWriter writer)
        {
            var scenes = Enumerable.Range(0, SceneManager.sceneCount).Select(SceneManager.GetSceneAt).Where(s => s.isLoaded).Select(s => s.name).ToList();
            writer.WriteRaw(scenes.Count);
            foreach (var scene in scenes)
                writer.WriteValueSafe(scene);
        }

        internal List<string> ReadSynchronize(FastBufferReader reader)
        {
            var scenes = new List<string>();
            var count = reader.ReadRaw<int>();
            for (var i = 0; i < count; i++)
            {
                reader.ReadValueSafe(out string scene);
                scenes.Add(scene);
            }
            return scenes;
        }

        /// <summary>Loads, one after another, the server's scenes that are not loaded here; then calls done.</summary>
        internal void LoadForSynchronize(List<string> scenes, Action done)
        {
            var missing = scenes.FirstOrDefault(name => !SceneManager.GetSceneByName(name).isLoaded);
            if (missing == null)
            {
                done();
                return;
            }
            AsyncOperation operation = null;
            try
            {
                operation = SceneManager.LoadSceneAsync(missing, LoadSceneMode.Additive);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            var rest = scenes.Where(name => name != missing).ToList();
            if (operation == null || operation.isDone)
                LoadForSynchronize(rest, done);
            else
                operation.completed += _ => LoadForSynchronize(rest, done);
        }

        /// <summary>A client that connected has the server's scenes (a remote one loaded them first).</summary>
        internal void RaiseSynchronizeComplete(ulong clientId)
        {
            // Netcode for GameObjects raises OnSynchronize when a client begins synchronizing and
            // OnSynchronizeComplete once the client has loaded the server's scenes. This stub
            // raises both back to back and sends OnSceneEvent only a SynchronizeComplete event,
            // never a Synchronize one.
            OnSynchronize?.Invoke(clientId);
            RaiseSceneEvent(new SceneEvent { SceneEventType = SceneEventType.SynchronizeComplete, ClientId = clientId });
            OnSynchronizeComplete?.Invoke(clientId);
        }

        private void RaiseSceneEvent(SceneEvent sceneEvent) => OnSceneEvent?.Invoke(sceneEvent);
    }
}
