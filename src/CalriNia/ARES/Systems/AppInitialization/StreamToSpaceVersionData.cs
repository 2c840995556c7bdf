/*
 * Maps a stream version to a space client version; CompareVersion parses StreamVersion on each
 * call, returning zero only when equal.
 */
using System;

namespace CalriNia.ARES.Systems.AppInitialization
{
	[Serializable]
	public class StreamToSpaceVersionData
	{
		public string SpaceVersion;
		public string StreamVersion;

		public int CompareVersion(Version sendVersion)
		{
			var streamVersion = Version.Parse(StreamVersion);
			return sendVersion.CompareTo(streamVersion);
		}
	}
}
