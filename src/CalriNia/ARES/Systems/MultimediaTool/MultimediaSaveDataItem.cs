/*
 * A plain record for one stored media entry: two path strings, an open flag, and a world pose.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.MultimediaTool
{
	public class MultimediaSaveDataItem
	{
		public string Path;

		public string OriginalPath;

		public bool IsOpen;

		public Vector3 Position;

		public Quaternion Rotation;
	}
}
