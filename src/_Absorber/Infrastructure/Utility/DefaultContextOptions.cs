/*
 * A ScriptableObject singleton holding a serialized table from DefaultContextOptionType to
 * ContextOptionGroup, which callers query by type and get back a found flag plus the group. It
 * also keeps a lazily created static logger that is reset at startup.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.UI.ContextMenu;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.Infrastructure.Utility
{
	[AbsLog]
	public class DefaultContextOptions : ScriptableObjectSingleton<DefaultContextOptions>
	{
		[SerializeField] private Dictionary<DefaultContextOptionType, ContextOptionGroup> _contextGroups = new();

		public bool TryGetContextOptionGroup(DefaultContextOptionType optionType, out ContextOptionGroup group)
		{
			return _contextGroups.TryGetValue(optionType, out group);
		}

		private static ILogger Logger => _loggerLazy.Value;
		private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<DefaultContextOptions>());

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void OnRuntimeInitializeOnLoadMethod()
		{
			// Static fields can outlive a play session in the Unity editor, and this hook runs at
			// subsystem registration before the first scene loads. Replacing an already used Lazy
			// makes the next Logger access fetch a new logger.
			if (_loggerLazy.IsValueCreated)
			{
				_loggerLazy = new(() => ZLog.GetLogger<DefaultContextOptions>());
			}
		}
	}
}
