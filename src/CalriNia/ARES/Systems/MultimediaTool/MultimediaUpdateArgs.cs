/*
 * Carries one media change: the update mode and the saved entry it applies to.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.MultimediaTool
{
	public class MultimediaUpdateArgs
	{
		public MultimediaUpdateMode Mode;

		public MultimediaSaveDataItem MediaFile = new MultimediaSaveDataItem();
	}
}
