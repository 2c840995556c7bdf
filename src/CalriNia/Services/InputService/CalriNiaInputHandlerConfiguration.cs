/*
 * Provides two serializable configurations that pair a set of target platforms with input handler
 * game objects. The fallback variant holds one handler and wraps it in a new single-item list on
 * every read, so edits to the returned list are not kept. The other variant exposes its stored
 * list directly, so changes made through InputHandlers change the configuration itself.
 */
using CalriNia.VeldeLin.Utilities.PlatformUtils;
using CalriNia.VeldeLin.Core.Input;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.Services.InputService {
    [System.Serializable]
    public class CalriNiaFallbackInputHandlerConfiguration : ICalriNiaInputHandlerConfiguration {
        [SerializeField]
        protected GUIPlatformParameters _targetPlatforms;
        [SerializeField]
        private GameObject _inputHandler;

        public GUIPlatformParameters TargetPlatforms => _targetPlatforms;
        public List<GameObject> InputHandlers => new List<GameObject>() { _inputHandler };
    }

    [System.Serializable]
    public class CalriNiaInputHandlerConfiguration : ICalriNiaInputHandlerConfiguration {
        [SerializeField]
        protected GUIPlatformParameters _targetPlatforms;
        public GUIPlatformParameters TargetPlatforms => _targetPlatforms;
        public List<GameObject> InputHandlers => _inputHandlers;
        [SerializeField]
        protected List<GameObject> _inputHandlers = new List<GameObject>();
    }
}
