/*
 * Holds the list of saved media entries, which Odin serialization writes in place of Unity's own
 * serializer.
 */
using System;
using System.Collections.Generic;
using Sirenix.Serialization;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultimediaTool
{
	public class MultimediaSaveData
	{
		[NonSerialized, OdinSerialize]
		public List<MultimediaSaveDataItem> MediaFiles = new List<MultimediaSaveDataItem>();
	}
}
