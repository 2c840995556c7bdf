using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The one start-up hand-over the player still plays for a 035 scene object: completing the general import service.
    /// 035's CADFileImporter (in the scene) does it from a callback on the settings provider's InitializationComplete queue,
    /// after its start extensions' settings (none configured). That queue is a single coroutine, and the callback before it,
    /// IsarOverlayWindowHandler's (the NonLazy prefab of Windows_IsarComponents_Installer), takes its first GUI container from
    /// the prefab; the player builds no GUI containers for it (prefab art), so it throws and the queue stops before
    /// CADFileImporter's callback. This runs that callback once the import service has initialised itself and the
    /// settings provider is initialised.
    /// </summary>
    public class ImportServiceHandOver : MonoBehaviour
    {
        private void Update()
        {
            if (!CalnoDex.AreAllServicesRegistered) return;
            var import = CalnoDex.GetService<ICalriNiaGeneralImportService>(null, true);
            var settings = CalnoDex.ApplicationSettingsProvider;
            if (import == null || settings == null) { enabled = false; return; }
            if (import.IsInitialized) { enabled = false; return; }
            if (!import.IsSelfInitialized || !settings.IsInitialized) return;
            // CADFileImporter's own callback: it takes the settings provider (its import settings per file type come from there) and
            // completes the import service.
            var importer = FindObjectOfType<CalriNia.ARES.Systems.Import.CADImport.CADFileImporter>(true);
            typeof(CalriNia.ARES.Systems.Import.CADImport.CADFileImporter).GetMethod("AllServices_InitializationCompleted",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(importer, new object[] { null });
            enabled = false;
        }
    }
}
