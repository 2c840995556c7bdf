/*
 * Groups a TimeMarkerRegistry with a WorkTimeTracker that is given that same registry. The nested
 * Factory lets Zenject create instances: callers supply the manager and import data, and the
 * container supplies the WorkInstructionsModel.
 */
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Zenject;

namespace CalriNia.Assembly.TimeMarkers
{
    [System.Serializable]
    public class WorkTimeSystem
    {
        [OdinSerialize] public TimeMarkerRegistry TimeMarkerRegistry { get; private set; }
        [OdinSerialize] public WorkTimeTracker WorkTimeTracker { get; private set; }

        public WorkTimeSystem(ModularSystemManager modularSystemManager, AssemblyImportData assemblyImportData, WorkInstructionsModel workInstructionsModel)
        {
            // The registry is built first because the tracker's constructor receives it.
            TimeMarkerRegistry = new TimeMarkerRegistry(workInstructionsModel);
            WorkTimeTracker = new WorkTimeTracker(TimeMarkerRegistry, modularSystemManager, assemblyImportData);
        }

        public class Factory : PlaceholderFactory<ModularSystemManager, AssemblyImportData, WorkTimeSystem>
        {
        }
    }
}
