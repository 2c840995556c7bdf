/*
 * Turns blueprint identifiers or names into factory blueprints, loading them through Addressables
 * and caching each one it loads. A name is first mapped to an identifier by a legacy mapper asset.
 * An identifier is looked up in the cache, then remapped by the same mapper and checked again, and
 * only then loaded. Failures log a warning and return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.SaveMapper;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Core.Extensions.AddressablesUtility;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Absorber;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.AbsorberApp.ToolBox
{
	[AbsLog]
	public class BlueprintsProvider : AbsorberManager<BlueprintsProvider>
	{
		/// <summary>
		/// Keyed by the identifier actually loaded, which after a remap is the remapped one, not
		/// the one requested.
		/// </summary>
		private readonly Dictionary<BlueprintIdentifier, MapLocatableFactoryBlueprint> _activeBlueprints = new();
		private LegacyBlueprintSaveMapper _mapper;
		
		private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<BlueprintsProvider>());

		/// <summary>
		/// Runs as each play session starts, and replaces the Lazy if a logger was already created
		/// earlier, so a fresh one is fetched.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		static void OnRuntimeInitializeOnLoadMethod()
		{
			if (_loggerLazy.IsValueCreated)
			{
				_loggerLazy = new (() => ZLog.GetLogger<BlueprintsProvider>());	
			}
		}

		private static ILogger Logger => _loggerLazy.Value;

		/// <summary>
		/// Loaded from Resources on first access and kept afterwards.
		/// </summary>
		private LegacyBlueprintSaveMapper Mapper =>
			_mapper ??= Resources.Load<LegacyBlueprintSaveMapper>("LegacyMapper");

		public GameObject MeasuringTape { get; private set; }

		public override void Awake()
		{
			MeasuringTape = Resources.Load<GameObject>("MeasuringTapeDepth");
		}

		public async UniTask<MapLocatableFactoryBlueprint> GetBlueprint(BlueprintIdentifier identifier)
		{
			if (identifier.guid == Guid.Empty)
			{
				Logger.ZLogWarning($"Requested an empty guid blueprint");
				return null;
			}

			if (TryGetBlueprint(identifier, out var result))
			{
				return result;
			}

			// Remapping applies only when the mapper returns a non-null identifier; otherwise the
			// requested identifier is loaded as is.
			if (Mapper.TryGetBlueprintIdentifier(identifier, out var remappedIdentifier) && remappedIdentifier.HasValue)
			{
				if (TryGetBlueprint(remappedIdentifier.Value, out result))
				{
					return result;
				}

				identifier = remappedIdentifier.Value;
			}

			// The asset key is the identifier's string form.
			var blueprint = await AddressablesExtensions.LoadAssetAsync<MapLocatableFactoryBlueprint>($"{identifier}");
			// A failed load is not cached, so the next request tries again.
			if (blueprint == null)
			{
				Logger.ZLogWarning($"Failed to load blueprint: {identifier}");
				return null;
			}

			return _activeBlueprints[identifier] = blueprint;
		}

		public async UniTask<MapLocatableFactoryBlueprint> GetBlueprint(string blueprintName)
		{
			if (string.IsNullOrEmpty(blueprintName))
			{
				Logger.ZLogWarning($"Requested an empty blueprint");
				return null;
			}

			if (!Mapper.TryGetBlueprintIdentifier(blueprintName, out var blueprintIdentifier))
			{
				Logger.ZLogWarning($"Failed to find a blueprint for {blueprintName}");
				return null;
			}

			if (!blueprintIdentifier.HasValue)
			{
				Logger.ZLogWarning($"Failed to find a blueprint for {blueprintName}");
				return null;
			}

			return await GetBlueprint(blueprintIdentifier.Value);
		}

		/// <summary>
		/// An entry holding null counts as a miss, so GetBlueprint reloads it and overwrites the
		/// entry.
		/// </summary>
		private bool TryGetBlueprint(BlueprintIdentifier guid, out MapLocatableFactoryBlueprint result)
		{
			if (_activeBlueprints.TryGetValue(guid, out var blueprint))
			{
				result = blueprint;
				return result != null;
			}

			result = null;
			return false;
		}
	}
}
