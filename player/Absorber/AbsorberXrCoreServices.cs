using _Absorber.MRTK2App.Utility;
using _Absorber.MRTK2App.Utility.CoreServices;
using System.Collections.Generic;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>The start scene's MRTK core-services asset (015), kept loaded by a ScriptableEnabler: it switches the
    /// toolkit's diagnostics, profiler and hand visuals when the XR tools are toggled.</summary>
    internal static class AbsorberXrCoreServices
    {
        public static void AddToStart()
        {
            var enabler = new GameObject("ScriptableEnabler");
            enabler.SetActive(false);
            AbsorberScenes.Set(enabler.AddComponent<ScriptableEnabler>(), "_scriptables",
                new List<ScriptableObject> { ScriptableObject.CreateInstance<MRTKCoreServicesSO>() });
            enabler.SetActive(true);
        }
    }
}
