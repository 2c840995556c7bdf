/*
 * Zenject installer that creates the Isar components as single instances built at install time.
 * Some go on new game objects or prefab instances grouped under one "Isar Components" parent,
 * while others are instantiated from prefabs without that parent. The audio manager is added to
 * the main camera. IsarCamControllerMono is also bound to its interfaces.
 */
using CalriNia.ARES.Runtime.Systems.IsarIntegration.Audio;
using CalriNia.ARES.Systems.AppInitialization;
using CalriNia.ARES.Systems.IsarIntegration;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking;
using Zenject;

/// <summary>
/// This Installer needs to be place in the ARESApplicationContext of Project Ares
/// </summary>
public class Windows_IsarComponents_Installer : MonoInstaller
{
    /// <summary>
    /// Prefab references assigned in the Inspector; each one is instantiated once by the bindings
    /// below.
    /// </summary>
    public IsarPreparationMediator IsarPreparationMediatorPrefab;
    public IsarOverlayWindowHandler IsarOverlayWindowPrefab;
    public AresArSession AresArSession;
    public ServerTabAnnotationMediator ServerTabAnnotationMediator;

    private const string ISAR_COMPONENTS_GO = "Isar Components";

    public override void InstallBindings()
    {
        // NonLazy makes Zenject create each binding at install time rather than on first
        // injection, so these components exist even if nothing requests them.
        Container.Bind<KillSpectatorSignaling>()
            .FromNewComponentOnNewGameObject()
            .UnderTransformGroup(ISAR_COMPONENTS_GO).AsSingle().NonLazy();

        Container.Bind<IsarPreparationMediator>().FromComponentInNewPrefab(IsarPreparationMediatorPrefab).AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<IsarCamControllerMono>().FromNewComponentOnNewGameObject()
            .UnderTransformGroup(ISAR_COMPONENTS_GO).AsSingle().NonLazy();

        Container.Bind<ServerTabAnnotationMediator>().FromComponentInNewPrefab(ServerTabAnnotationMediator).AsSingle().NonLazy();

        Container.Bind<IsarOverlayWindowHandler>().FromComponentInNewPrefab(IsarOverlayWindowPrefab)
            .UnderTransformGroup(ISAR_COMPONENTS_GO).AsSingle().NonLazy();

        AddIsarAudioListener();

        Container.Bind<XrLoaderSwitchEvents>().FromNewComponentOnNewGameObject().UnderTransformGroup(ISAR_COMPONENTS_GO).AsSingle().NonLazy();

        Container.Bind<AresArSession>().FromComponentInNewPrefab(AresArSession).AsSingle().NonLazy();
    }

    private void AddIsarAudioListener()
    {
        // Requires a camera tagged MainCamera when bindings install; otherwise Camera.main is null
        // and the next line throws.
        var mainCamera = UnityEngine.Camera.main;
        var mainCameraGo = mainCamera.gameObject;
        Container.Bind<IsarAudioManager>().FromNewComponentOn(mainCameraGo)
            .AsSingle().NonLazy();
    }
}
