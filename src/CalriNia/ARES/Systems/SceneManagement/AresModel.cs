/*
 * Component on an imported model that carries its import identifiers, paths, owning space,
 * hierarchy tree and file info. Start caches every AresModelRenderer beneath it and gives each a
 * back-reference to this model. ResetToOriginalMaterial loops over that cache and relies on Start
 * having run. Setting the up vector also writes it into the model file's local data.
 */
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using CalriNia.Services.HierarchyService;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class AresModel : MonoBehaviour
    {
        public int ImportId;
        public bool IsLocalModel;
        public string FullDisplayPath;
        public string FullSystemPath;

        public HierarchyTree Tree;
        public AresSpace Space;
        public SceneFileInfo ModelFile;

        public bool IsStoredByReference = true;
        
        private UpVector _modelUpVector = UpVector.Y;

        private AresModelRenderer[] _aresModelRenderers;

        /// <summary>
        /// Searches the children only on first access and reuses the array afterwards.
        /// </summary>
        private AresModelRenderer[] AresModelRenderers =>
            _aresModelRenderers ?? (_aresModelRenderers = GetComponentsInChildren<AresModelRenderer>());
        private void Start()
        {
            // Fills the cache through the lazy getter, so later loops read the stored array.
            _aresModelRenderers = AresModelRenderers;

            for (var i = 0; i < _aresModelRenderers.Length; i++)
            {
                AresModelRenderer modelRenderer = _aresModelRenderers[i];
                modelRenderer.SetAresModel(this);
            }
        }

        /// <summary>
        /// Each renderer restores the shared materials it captured in its own Awake.
        /// </summary>
        public void ResetToOriginalMaterial()
        {
            for (var i = 0; i < _aresModelRenderers.Length; i++)
            {
                _aresModelRenderers[i].ResetRendererMaterial();
            }
        }

        public UpVector ModelUpVector
        {
            get => _modelUpVector;
            set
            {
                _modelUpVector = value;

                // Keeps the file's stored data in step with this value; ModelFile must be assigned
                // before the setter is used.
                ModelFile.LocalModelData.UpVector = value;
            }
        }

        public void UpdateImportState(ContainerState state)
        {
            ModelFile.UpdateState(state);
        }
    }
}
