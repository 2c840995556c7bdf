/*
 * Pairs a space or a scene registry with a growing list of model data items. Each constructor sets
 * only one of SceneRegistry and AresSpace, so Name and SpaceTransform need AresSpace, and
 * SceneManager needs SceneRegistry, whether set here or later.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SpaceItemDescription
    {
        public SceneObjectRegistry SceneRegistry;
        public AresSpace AresSpace;

        public string Name => AresSpace.name;
        public Transform SpaceTransform => AresSpace.transform;
        public SceneManagementMediator SceneManager => SceneRegistry.SceneManager;

        public readonly List<ModelDataItem> ModelData = new List<ModelDataItem>();


        public SpaceItemDescription(SceneObjectRegistry sceneRegistry)
        {
            SceneRegistry = sceneRegistry;
        }

        public SpaceItemDescription(AresSpace space)
        {
            AresSpace = space;
        }


        public void AddModelItem(ModelDataItem newItem)
        {
            ModelData.Add(newItem);
        }
    }
}
