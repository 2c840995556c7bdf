// Stand-in for Unity.Netcode.SceneEvent (Netcode for GameObjects): one network scene event as reported to OnSceneEvent.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public class SceneEvent
    {
        public AsyncOperation AsyncOperation;
        public SceneEventType SceneEventType;
        public LoadSceneMode LoadSceneMode;
        public string SceneName;
        public Scene Scene;
        public ulong ClientId;
        public List<ulong> ClientsThatCompleted;
        public List<ulong> ClientsThatTimedOut;
    }
}
