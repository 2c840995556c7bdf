/*
 * Pairs the scene-root and references directory lookups. Success is true only when both results
 * succeeded.
 */
using CalriNia.VeldeLin.Definitions.FileIOService;

namespace CalriNia.ARES.Systems.SceneManagement
{
	public class SceneDirectories
	{
		public IOResult<ICalriNiaDirectory> SceneRootResult = new IOResult<ICalriNiaDirectory>();

		public IOResult<ICalriNiaDirectory> ReferencesResult = new IOResult<ICalriNiaDirectory>();

		public ICalriNiaDirectory SceneRootDirectory => SceneRootResult.Result;

		public ICalriNiaDirectory ReferencesDirectory => ReferencesResult.Result;

		public bool Success => SceneRootResult.Success && ReferencesResult.Success;
	}
}
