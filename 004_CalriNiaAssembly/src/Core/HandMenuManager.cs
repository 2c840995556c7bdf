using System;
using System.Reflection;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.AppServices.AssemblyFileIOService;
using CalriNia.Assembly.AppServices.AssemblyFileIOService.Service;
using CalriNia.Assembly.Assemblies;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core.Definitions.Assembly;
using CalriNia.Assembly.Core.Storages;
using CalriNia.Assembly.Installation;
using CalriNia.Assembly.Sounds;
using CalriNia.Assembly.Steps;
using CalriNia.Assembly.Utilities;
using CalriNia.FileIO.FileSystemLocations;
using CalriNia.CalnoDex.Windows.Toast;
using CalriNia.Networking;
using CalriNia.UserManagement;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.Assembly.Core
{
	/// <summary>
	/// This component has no members, so attaching it adds no behaviour. Unity links a
	/// MonoBehaviour to its script file by the class name.
	/// </summary>
	[Serializable]
	public class HandMenuManager : MonoBehaviour
	{
	}
}
