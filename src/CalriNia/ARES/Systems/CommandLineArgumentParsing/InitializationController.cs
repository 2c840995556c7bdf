/*
 * Tracks two one-way readiness flags, one for the scene manager and one for settings, and reports
 * import readiness only once both setters have been called; nothing clears them.
 */
using Zenject;

namespace CalriNia.ARES.Systems.CommandLineArgumentParsing
{
    public class InitializationController {
        private bool _isSceneManagerReady;
        private bool _isSettingsReady;

        public void SetSceneManagerIsInitialized()
        {
            _isSceneManagerReady = true;
        }

        public void SetSettingsIsInitialized()
        {
            _isSettingsReady = true;
        }

        public bool IsReadyForImport()
        {
            return _isSceneManagerReady && _isSettingsReady;
        }
    }
}
