/*
 * Moves AresModels between the registry's active space and a private list of models taken out of
 * it. Removing records each matched model in that list, takes it out of the space and
 * serialization data, and notifies the registry. Adding looks a model up in the list by its tree
 * and puts it back into the space. It re-registers the model with serialization data only when it
 * is local.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.Services.HierarchyService;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelToSpaceMerger
    {
        private readonly List<AresModel> _nonMergedModels = new List<AresModel>();
        private readonly SceneObjectRegistry _registry;

        public ModelToSpaceMerger(SceneObjectRegistry registry)
        {
            _registry = registry;
        }

        /// <summary>
        /// Both properties read through the registry on every use, so they follow whichever space
        /// and data the registry currently holds.
        /// </summary>
        private SerializationDataManager _serializationData => _registry.SerializationData;

        private AresSpace _space => _registry.ActiveSpace;

        public void AddModelToSpace(HierarchyTree tree)
        {
            // Only models that were earlier passed through RemoveModelFromSpace can be found here.
            // After Reset, the lookup fails and an error is logged.
            var model = _nonMergedModels.FirstOrDefault(model => model.Tree == tree);

            if (model == null)
            {
                Debug.LogError(tree.Name + " model can not be found in none space model list");
                return;
            }
            _space.AddModel(model);
            if (model.IsLocalModel)
                _serializationData.AddLocalModel(model);
        }

        public void RemoveModelFromSpace(List<HierarchyTree> trees)
        {
            // ToList copies the matches first because RemoveModel changes _space.Models during the
            // loop.
            foreach (var model in _space.Models.Where(model => trees.Contains(model.Tree)).ToList())
            {
                if (!_nonMergedModels.Contains(model)) _nonMergedModels.Add(model);
                _space.RemoveModel(model);
                _serializationData.RemoveModel(model);
                // Raised once per removed model, not once per call.
                _registry.OnSerializationItemChanged();
            }
        }

        public void Reset()
        {
            _nonMergedModels.Clear();
        }
    }
}
