using System;
using CalriNia.Services.GeneralCloudService;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;
using CalriNia.Services.ObjectInteractionService;
using CalriNia.Services.UserActionsHistoryService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The optional CalnoDex services as the ARES scene's installer binds them (035 SceneMonoInstaller.InstallAppServices),
    /// with the MultiUser model bindings they need. Used until the 035 SceneMonoInstaller builds; then that installer replaces it.
    /// Services whose part does not build yet (general import 029, metadata 007) are bound when their class is in the build and
    /// otherwise bound to nothing, so CalnoDex's required [Inject] fields resolve and those services stay off.
    /// </summary>
    public static class AppServicesInstaller
    {
        public static void Install(DiContainer container)
        {
            container.Bind<ICalriNiaUserActionsHistoryService>().To<CalriNiaUserActionsHistoryService>().FromNew().AsSingle();
            container.Bind<MultiUserService>().FromNew().AsSingle();
            BindIfBuilt<ICalriNiaGeneralImportService>(container, "CalriNia.Services.GeneralImportService.CalriNiaGeneralImportService");
            container.Bind<ICalriNiaGeneralCloudService>().To<CalriNiaGeneralCloudService>().FromNew().AsSingle();
            container.Bind<IHierarchyService>().To<CalriNiaHierarchyService>().FromNew().AsSingle();
            container.Bind<ICalriNiaObjectInteractionService>().To<CalriNiaObjectInteractionService>().FromNew().AsSingle();
            BindIfBuilt<ICalriNiaMetadataProviderService>(container, "CalriNia.Services.MetadataProviderService.CalriniaMetadataProviderService");

            container.Bind<NetworkReferenceRegistry>().FromNew().AsSingle();
            container.Bind<UserRegistry>().FromNew().AsSingle();
            container.Bind<MultiUserModel>().FromNew().AsSingle();
            // SceneMonoInstaller's keyboard model, which the scene's keyboard mediator (SceneTools) fills.
            container.Bind<CalriNia.ARES.Systems.Keyboards.VirtualKeyboard>().FromNew().AsSingle();
        }

        static void BindIfBuilt<TContract>(DiContainer container, string concreteName)
        {
            Type concrete = typeof(CalnoDex).Assembly.GetType(concreteName);
            if (concrete != null) container.Bind(typeof(TContract)).To(concrete).FromNew().AsSingle();
            else container.Bind<TContract>().FromInstance(null);
        }
    }
}
