using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.Services.MultiUser;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// Where the object-interaction window's mediators sit in the scene's contexts. The selection installer binds the selection
    /// panel mediator that SceneMonoInstaller binds too: one container refuses the pair for every [Inject] of the mediator (the
    /// selection GUI controller's first), so the selection installer has a GameObjectContext of its own, below the scene's.
    /// The manipulation panel mediator, which its GUI controller injects and no installer names, binds itself in the scene
    /// (as a ZenjectBinding on its object does). Both panels' objects carry the PersistentNetworkIdentity the panels take their
    /// services' network id from (each its own).
    /// </summary>
    public static class ObjectInteractionScene
    {
        public static void Build(SceneContext sceneContext, List<MonoInstaller> installers, Func<Type, Component> sceneComponent)
        {
            var selection = installers.Find(installer => installer is SelectionInstaller);
            if (selection != null)
            {
                installers.Remove(selection);
                sceneContext.Installers = installers;
                selection.gameObject.AddComponent<GameObjectContext>().Installers = new List<MonoInstaller> { selection };
            }
            var manipulation = sceneComponent(typeof(ManipulationPanelMediator));
            uint id = 0;
            foreach (var panel in new[] { sceneComponent(typeof(SelectionPanelMediator)), manipulation })
                SerializedData.Set(panel.gameObject.AddComponent<PersistentNetworkIdentity>(), "_networkIdentity", ++id);
            sceneContext.PreInstall += () => sceneContext.Container.Bind<ManipulationPanelMediator>().FromInstance((ManipulationPanelMediator)manipulation);
        }
    }
}
