/*
 * Binds model-tracking objects into the Zenject container. It binds one shared data model created
 * with new, and one VisionLibTrackingController taken from a new instance of
 * IsarTrackingConfiguration placed under this installer and created eagerly at container build. It
 * also queues ModelTrackingViewModel for injection.
 */
using CalriNia.ARES.Systems.ModelTracking;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking;
using Visometry.VisionLib.SDK.Core;
using Zenject;

namespace CalriNia.ARES.Systems.ModelTracking
{
    public class VisionLibTrackerInstaller : MonoInstaller
    {
        public TrackingConfiguration IsarTrackingConfiguration;
        public ModelTrackingViewModel ModelTrackingViewModel;

        public override void InstallBindings()
        {
           InstallForAresPro();
        }

        private void InstallForAresPro()
        {
            Container.Bind<VisionLibDTrackingDataModel>().FromNew().AsSingle();
            Container.Bind<VisionLibTrackingController>().FromComponentInNewPrefab(IsarTrackingConfiguration)
                .UnderTransform(transform).AsSingle().NonLazy();
            Container.QueueForInject(ModelTrackingViewModel);
        }
    }
}
