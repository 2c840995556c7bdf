/*
 * Registers three spectator-view singletons with Zenject, each built eagerly (NonLazy) when the
 * container starts and grouped under one shared transform.
 */
using CalriNia.Services.SpectatorHelpers;
using Zenject;

namespace CalriNia.Services.SpectatorHelpers
{
    public partial class SpectatorView_Installer : MonoInstaller
    {
        public override void InstallBindings()
        {
            // Built from a prefab instance instead of a bare new component.
            Container.Bind<global::SpectatorView_Facade>()
                .FromComponentInNewPrefab(SpectatorViewFacade)
                .UnderTransformGroup(SPECTATOR_VIEW_TRANFORM_GROUPT)
                .AsSingle().NonLazy();

            // Bound to its interfaces too, so dependents can inject it by interface type.
            Container.BindInterfacesAndSelfTo<SpectatorViewSettingsLoader>()
                .FromNewComponentOnNewGameObject()
                .UnderTransformGroup(SPECTATOR_VIEW_TRANFORM_GROUPT)
                .AsSingle().NonLazy();

            Container.Bind<Spectator_PlatformSwitch_Subscriber>()
               .FromNewComponentOnNewGameObject()
               .UnderTransformGroup(SPECTATOR_VIEW_TRANFORM_GROUPT)
               .AsSingle().NonLazy();
        }
    }
}
