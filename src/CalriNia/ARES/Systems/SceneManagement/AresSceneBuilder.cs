/*
 * Sets up the scene under the registry's app-world transform: CreateAresScene ensures an AresScene
 * component there and adds one new empty space to it. InstantiateEmptySpace creates that space
 * through the injected factory, parents and renames it, and reports it to the registry. The
 * registry is read through the mediator on each use.
 */
using CalriNia.VeldeLin.Utilities.ComponentUtils;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class AresSceneBuilder
    {
        [Inject] SceneManagementMediator _sceneMediator;

        [Inject] private readonly AresSpace.Factory _aresSpaceFactory;
        private SceneObjectRegistry _sceneRegistry => _sceneMediator.SceneObjectRegistry;

        public AresScene CreateAresScene()
        {
            AresScene aresScenePrefab = _sceneRegistry.AppWorldTransform.gameObject.EnsureComponent<AresScene>();

            AresSpace emptySpace = InstantiateEmptySpace();
            aresScenePrefab.AddSpace(emptySpace);

            return aresScenePrefab;
        }

        public AresSpace InstantiateEmptySpace()
        {
            AresSpace emptySpace = _aresSpaceFactory.Create();
            Transform appWorldTransform = _sceneRegistry.AppWorldTransform;
            // Passing false keeps the space's local pose rather than its world pose.
            emptySpace.transform.SetParent(appWorldTransform, false);

            string spaceName = emptySpace.gameObject.name;
            // Drops Unity's clone suffix before the name is stored.
            spaceName = spaceName.Replace("(Clone)", "");
            emptySpace.UpdateName(spaceName);

            _sceneRegistry.OnEmptySceneCreated(emptySpace);

            return emptySpace;
        }
    }
}
