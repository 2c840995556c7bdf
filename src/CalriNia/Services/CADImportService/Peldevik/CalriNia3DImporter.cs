/*
 * Runs imports through PeldevikImportProcess. StartImport builds the process with an object
 * factory and the default shader, initializes it with this importer's callback methods, registers
 * it, sets its layer, and then starts processing with PeldevikImportArgs wrapping the import's
 * event args. The overridden callbacks look up the process by import id and fill the event args
 * from its ProcessingArgs before calling the base callbacks. For an id not found in
 * _idToImportProcess, they do nothing.
 */
using System;
using CalriNia.Peldevik;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Core.Application;

namespace CalriNia.Services.CADImportService.Peldevik
{
    internal class CalriNia3DImporter : BaseImporter<PeldevikImportProcess>
    {
        public override bool ObserveOnUpdate => false;
        
        public override void StartImport(FileImportEventArgs fileImportEventArgs)
        {
            // The lambda captures this import's event args, so each object the process creates
            // goes through the importer's CreateGameObject for this import.
            var process = CreateInternalImporter(fileImportEventArgs, (string name) => this.CreateGameObject(fileImportEventArgs,name));
            
            var peldevikArgs = new PeldevikImportArgs(fileImportEventArgs);
            
            process.StartProcessing(peldevikArgs);
        }

        private PeldevikImportProcess CreateInternalImporter(FileImportEventArgs fileImportEventArgs, Func<string, UnityEngine.GameObject> createGameObject)
        {
            var peldeVikInternalImporter = new PeldevikImportProcess(createGameObject)
            {
                DefaultShader = CalriNiaImporterProfile.FindDefaultShader()
            };
            
            peldeVikInternalImporter.Initialize(Root, fileImportEventArgs, InvokeImportCompleteSuccessfullyCallback,
                InvokeImportProgressCallback, InvokeImportFailedCallback,InvokeImportCanceledCallback);
            
            // The process is registered before processing starts, so the callback overrides below
            // can find it by import id.
            AddToRegistry(peldeVikInternalImporter, fileImportEventArgs);
            
            // The layer is set after registration but before StartProcessing, so processing
            // already sees it.
            peldeVikInternalImporter.Layer = (CalriNia.VeldeLin.Utilities.UnityEngineUtils.UnityLayer)Layer;

            return peldeVikInternalImporter;
        }
        

        #region Callback Overrides
        
        protected override void InvokeImportCompleteSuccessfullyCallback(FileImportEventArgs args)
        {
            if (_idToImportProcess.TryGetValue(args.ImportId, out var process))
            {
                // The result objects come from the process's own ProcessingArgs, not from what the
                // process put on args. Progress is forced to 1 before forwarding.
                args.SetRootGameObjects(process.ProcessingArgs.ResultObjects);
                args.ImportProgress = 1f;
                base.InvokeImportCompleteSuccessfullyCallback(args);
            }
        }

        protected override void InvokeImportProgressCallback(FileImportEventArgs args)
        {
            if (_idToImportProcess.TryGetValue(args.ImportId, out var process))
            {
                // Step name and progress are copied from the process state on every report,
                // overwriting whatever the caller set on args.
                string lastProgressStep = process.ProcessingArgs.ProcessingStateInformation.LastProgressStep.ToString();
                float progress = process.ProcessingArgs.ProcessingStateInformation.Progress;
                args.ImportProgress = progress;
                args.CurrentInternalStateIdentifier = lastProgressStep;
                
                base.InvokeImportProgressCallback(args);
            }
        }
        #endregion
    }
}
