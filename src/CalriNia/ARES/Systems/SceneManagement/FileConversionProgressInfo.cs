/*
 * Mutable progress report for a file conversion, pairing the converted file with a progress value
 * and its current container state.
 */
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class FileConversionProgressInfo
    {
        public ICalriNiaFile ConvertedFile { get; set; }

        public float Progress { get; set; }

        public ContainerState CurrentState { get; set; }
    }
}
