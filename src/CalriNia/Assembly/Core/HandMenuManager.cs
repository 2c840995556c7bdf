/*
 * Declares an empty serializable MonoBehaviour with no fields or methods, so attaching it adds no
 * behavior.
 */
using System;
using System.Reflection;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.Assembly.Core
{
	[Serializable]
	public class HandMenuManager : MonoBehaviour
	{
	}
}
