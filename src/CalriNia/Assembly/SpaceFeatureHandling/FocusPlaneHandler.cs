/*
 * Turns off the dynamic focus plane the first time the current assembly is switched. Start
 * subscribes to AppManager's static switch event. The handler acts only while its flag is unset.
 * It asks the injected controller whether the reprojection mode setting exists and is enabled, and
 * switches it off if so.
 */
using CalriNia.Assembly.Core;
using UnityEngine;
using Zenject;

namespace CalriNia.Assembly.SpaceFeatureHandling
{
    public class FocusPlaneHandler : MonoBehaviour
    {
        [Inject] private FocusPlaneController _focusPlaneController;
        private bool _wasFocusPlaneHandled;

        private void Start()
        {
            AppManager.CurrentAssemblySwitched += AppManager_CurrentAssemblySwitched;
        }

        private void AppManager_CurrentAssemblySwitched(AppManager.AssemblyImportArgs newImportArgs)
        {
            if (!_wasFocusPlaneHandled)
            {
                DisableFocusPlane();
                // The flag is set even when the setting could not be found, so a failed lookup is
                // not retried on later switches.
                _wasFocusPlaneHandled = true;
            }
        }

        private void DisableFocusPlane()
        {
            _focusPlaneController.GetReprojectionModeSetting(out var foundAutoReprojectionModesPropertyName, out var reprojectionPropertiesEnabled);
            if (!foundAutoReprojectionModesPropertyName)
            {
                Debug.LogError("Couldn't disable Focus Plane upon Assembly model imported, because could not find Dynamic Focus Plane Setting!");
                return;
            }

            if (reprojectionPropertiesEnabled)
            {
                _focusPlaneController.SetReprojectionModeSetting(false);
                Debug.Log("Turned off Dynamic Focus Plane, because using Assembly Extension.");
            }
        }
    }
}
