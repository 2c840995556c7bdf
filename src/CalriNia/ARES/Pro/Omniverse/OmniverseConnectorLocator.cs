using Zenject;
using UnityEngine;

namespace CalriNia.Ares.Pro.Omniverse
{
    /// <summary>
    /// Locator script to provide simple scene reference injecting of the OmniverseConnector.
    /// </summary>
    public class OmniverseConnectorLocator : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the most recently awakened locator replaces any earlier one.
        /// </summary>
        public static OmniverseConnectorLocator Instance;

        [Inject]
        public LazyInject<OmniverseConnector> OmniverseConnector;

        private void Awake()
        {
            Instance = this;
        }
    }
}
