/*
 * Starts a glTF import by creating a GltfImportProcess, passing it this importer's root and
 * callback methods, and registering it with the import's arguments. Registration runs only once
 * Initialize returns, which happens at its first pending await or at its end.
 */
using GLTFast;
using GLTFast.Loading;
using GLTFast.Logging;
using GLTFast.Materials;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using JetBrains.Annotations;
using UnityEngine;

namespace CalriNia.Services.CADImportService.GLTF
{
    internal class GltfImporter : BaseImporter<GltfImportProcess>
    {
        public override bool ObserveOnUpdate => false;
        
        public override void StartImport(FileImportEventArgs fileImportEventArgs)
        {
            GltfImportProcess process = new GltfImportProcess();
            
            process.Initialize(Root, fileImportEventArgs, InvokeImportCompleteSuccessfullyCallback,
                InvokeImportProgressCallback, InvokeImportFailedCallback, InvokeImportCanceledCallback);
            
            AddToRegistry(process, fileImportEventArgs);
           
        }
    }    
}
