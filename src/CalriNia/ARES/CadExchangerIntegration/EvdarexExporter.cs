/*
 * Turns an array of Unity scene objects into an evdarex model and writes it to disk in a format
 * chosen from the save path's extension. ExportModelAsync builds the model on the caller's thread,
 * then runs ExportModel on a thread-pool thread. ExportModel picks a writer factory for .fbx, .jt,
 * .stp/.step or .stl, or saves the model through its own Save for .xml/.cdx. Any other extension,
 * or a write that reports failure, makes the awaited task fault with an IOException.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace CalriNia.Ares.CadExchangerIntegration
{
    public class EvdarexExporter
    {
        public async Task ExportModelAsync(GameObject[] sceneRootGameObject, string sceneFileName, string savePath)
        {
            var factory = new evdarex.Unity_ModelFactory();
            // The model is built before Task.Run, so the GameObjects are read on the caller's
            // thread and only the file write moves off it.
            var model = factory.Create(sceneRootGameObject, sceneFileName);

            await Task.Run(() => 
            {
                if (ExportModel(model, savePath))
                {
                    Debug.Log($"Export to {sceneFileName} is completed!");
                }
                else
                {
                    Debug.LogError($"Export to {savePath} failed");
                    // This is thrown inside Task.Run, so it surfaces where the caller awaits
                    // ExportModelAsync, not on the worker thread.
                    throw new IOException($"Export to {savePath} failed");
                }
            });
        }

        /// <summary>
        /// If activation fails, this only logs and the exporter is still constructed. EvdarexLoader
        /// throws in the same case.
        /// </summary>
        public EvdarexExporter()
        {
            if (!evdarex.LicenseManager.Activate(evdarex.LicenseKey.Value())) {
                Debug.LogError("License check failed; EvdaRex will not work");
            }
        }

        private static bool ExportModel(evdarex.ModelData_Model model, string path)
        {
            // The extension is lowercased so case does not matter: "Part.STEP" gives ".step" and
            // reaches the STEP writer. A path with no extension gives an empty string and matches
            // no case.
            var extension = Path.GetExtension(path).ToLower();
            evdarex.Base_Writer writer = null;
            switch (extension)
            {
                case ".fbx":
                    writer = CreateFBXWriter();
                    break;
                case ".jt":
                    writer = CreateJtWriter();
                    break;
                case ".stp":
                case ".step":
                    writer = CreateSTEPWriter();
                    break;
                case ".stl":
                    writer = CreateSTLWriter();
                    break;
                case ".xml":
                case ".cdx":
                    // These two extensions skip the writer path and return the model's own Save
                    // result directly.
                    return model.Save(new evdarex.Base_UTF16String(path));
            }

            // Reached for any extension not listed above, such as ".obj", so the caller throws
            // IOException.
            if (writer == null)
            {
                return false;
            }

            writer.Transfer(model);
            return writer.WriteFile(new evdarex.Base_UTF16String(path));
        }

        /// <summary>
        /// Each writer factory applies a new, unmodified parameter object, so every format is
        /// written with the library's default settings.
        /// </summary>
        private static evdarex.FBX_Writer CreateFBXWriter()
        {
            var parameters = new evdarex.FBX_WriterParameters();
            var writer = new evdarex.FBX_Writer();
            writer.SetParameters(parameters);

            return writer;
        }
        
        private static evdarex.JT_Writer CreateJtWriter()
        {
            var parameters = new evdarex.JT_WriterParameters();
            var writer = new evdarex.JT_Writer();
            writer.SetParameters(parameters);

            return writer;
        }
        
        private static evdarex.STEP_Writer CreateSTEPWriter()
        {
            var parameters = new evdarex.STEP_WriterParameters();
            var writer = new evdarex.STEP_Writer();
            writer.SetParameters(parameters);

            return writer;
        }

        private static evdarex.STL_Writer CreateSTLWriter()
        {
            var parameters = new evdarex.STL_WriterParameters();
            var writer = new evdarex.STL_Writer();
            writer.SetParameters(parameters);

            return writer;
        }
    }
}
