/*
 * Carries the file to import, an optional saved model item and the loading-cube flag.
 * AssignItemImportId writes the new import id into that item when one is set.
 */
using CalriNia.VeldeLin.Definitions.FileIOService;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelImportArgs
    {
        public readonly ICalriNiaFile ModelFile;

        public ModelDataItem ModelItem;

        public bool ShowLoadingCube = true;

        public ModelImportArgs(ICalriNiaFile modelFile)
        {
            ModelFile = modelFile;
        }

        public void AssignItemImportId(int importId)
        {
            if (ModelItem != null)
            {
                ModelItem.ImportId = importId;
            }
        }
    }
}
