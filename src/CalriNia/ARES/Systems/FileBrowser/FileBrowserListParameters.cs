/*
 * Holds the content filters and a flag that disables directory switching, both fixed at
 * construction, as file IO parameters for the file browser list.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.FileIOService;


namespace CalriNia.ARES.Systems.FileBrowser
{
	public class FileBrowserListParameters : FileIOAsyncParameters
	{
		public readonly bool DisableSwitchDirectories;
		public readonly List<ICalriNiaDirectoryContentFilter> Filters;

		public FileBrowserListParameters(List<ICalriNiaDirectoryContentFilter> filters, bool disableSwitchDirectories)
		{
			Filters = filters;
			DisableSwitchDirectories = disableSwitchDirectories;
		}
	}
}
