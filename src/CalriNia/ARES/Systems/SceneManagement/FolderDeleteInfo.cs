/*
 * Groups a directory, its scene file and two status flags for folder deletion.
 */
using CalriNia.VeldeLin.Definitions.FileIOService;


namespace CalriNia.ARES.Systems.SceneManagement
{
	public class FolderDeleteInfo
	{
		public ICalriNiaDirectory Directory;
		public SceneFileInfo SceneFile;
		public bool HasFoundDirectory;
		public bool IsCalledFromNetwork;
	}
}
