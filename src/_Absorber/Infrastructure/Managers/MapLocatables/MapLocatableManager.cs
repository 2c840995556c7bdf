/*
 * Tracks the map locatables added to the scene and drops them from tracking when they despawn or
 * are destroyed. AddMapLocatable registers a locatable. Once the locatable is fully built, its
 * bounding collider is moved onto the tooltip layer and mapped back to it, so CheckArea can turn a
 * screen-space raycast hit into the locatable. Every destroy path goes through DestroyLocatable,
 * which raises the pre-despawn or pre-destroy event first. The handlers subscribed to that event
 * remove the locatable from both collections and restore the collider's layer. Init should run
 * before locatables are built, so the layer index is resolved by the time it is applied.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Devices.Unity;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Managers.Session;
using _Absorber.Core.Network;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using CoreLogger = _Absorber.Core.Extensions.Logging.ZLog;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.Infrastructure.Managers.MapLocatables
{
	[RequireComponent(typeof(MapLocatableFactory))]
	[AbsLog]
	public class MapLocatableManager : AbsorberManager<MapLocatableManager>, ISessionComponent
	{
		private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => CoreLogger.GetLogger<MapLocatableManager>());

		private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

		/// <summary>
		/// Holds every managed locatable. Entries leave through the despawn and destroy handlers
		/// registered in AddMapLocatable, or through DestroyMapLocatable.
		/// </summary>
		private HashSet<UniversalMapLocatable> _activeLocatables = new();
		/// <summary>
		/// Maps bounding colliders to their locatables. It is filled only once OnFullyBuilt fires
		/// and is read by CheckArea.
		/// </summary>
		private readonly Dictionary<Collider, UniversalMapLocatable> _colliderMap = new();
		private static LayerMask _tooltipLayerMask;

		public event Action<UniversalMapLocatable>? MapLocatableAddedEvent;
		public event Action<UniversalMapLocatable>? MapLocatableRemovedEvent;

		/// <summary>
		/// Runs when play starts. A logger cached from an earlier run of the static state is
		/// swapped for a new lazy, so the next access obtains a fresh logger.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void OnRuntimeInitializeOnLoadMethod()
		{
			if (_loggerLazy.IsValueCreated)
			{
				_loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => CoreLogger.GetLogger<MapLocatableManager>());
			}
		}
		
		/// <summary>
		///     Cleans up all active GameObjects in the Manager.
		/// </summary>
		public void CleanUp()
		{
			// Destroy all GameObjects tracked by this Manager
			foreach (UniversalMapLocatable locatable in _activeLocatables.ToArray())
			{
				DestroyLocatable(locatable);
			}

			// This also clears entries that DestroyLocatable skipped without raising events, such
			// as null or unspawned networked locatables.
			_activeLocatables.Clear();
			_colliderMap.Clear();
		}

		public void Init()
		{
			_tooltipLayerMask = LayerMask.NameToLayer("ObjectManipulator");
			_colliderMap.Clear();
		}

		public UniversalMapLocatable? CheckArea(Vector2 screenPos, UnityEngine.Camera camera, LayerMask layerMask)
		{
			Ray ray = camera.ScreenPointToRay(screenPos);
			// The raycast is limited to 100 units and to layerMask. The method returns null when
			// nothing is hit or when the hit collider was never registered.
			if (Physics.Raycast(ray, out RaycastHit hit, 100f, layerMask) && hit.collider != null)
			{
				if (_colliderMap.TryGetValue(hit.collider, out UniversalMapLocatable locatable))
				{
					return locatable;
				}
			}

			return null;
		}

		/// <summary>
		/// Will implicitly add locatable to whatever Instance calls this.
		/// </summary>
		/// <param name="locatable"></param>
		public void AddMapLocatable(UniversalMapLocatable locatable)
		{
			if (locatable is UnityDevice)
			{
				Logger.Warning(this, $"Attempted to manage a UnityDevice {locatable.baseBlueprint}!");
				return;
			}

			// A duplicate add returns here, so the despawn handlers and the build callback are not
			// attached a second time.
			if (!_activeLocatables.Add(locatable))
			{
				Logger.Error(this, $"Failed to add locatable {locatable.baseBlueprint}");
				return;
			}

			// Both events are handled because DestroyLocatable raises OnPreDespawn for networked
			// objects and OnPreDestroy for local ones.
			locatable.EventHandler.SubscribeToEvent(EventType.OnPreDespawn, OnDespawn);
			locatable.EventHandler.SubscribeToEvent(EventType.OnPreDestroy, OnDespawn);
			void OnDespawn(AbsorberEventData _) => _activeLocatables.Remove(locatable);

			locatable.OnFullyBuilt += () =>
			{
				// If the locatable has no registered collider, its render model's box collider is
				// registered and used instead.
				if (!locatable.TryGetMapLocatableComponent<Collider>(out Collider? boundingBox) &&
				    locatable.RenderModel != null &&
				    locatable.RenderModel.BoxCollider != null)
				{
					locatable.RegisterMapLocatableComponent(locatable.RenderModel.BoxCollider);
					boundingBox = locatable.RenderModel.BoxCollider;
				}

				if (boundingBox != null)
				{
					// The original layer is captured so the despawn handler can put the collider
					// back after it is moved to the tooltip layer.
					int originalLayer = boundingBox.gameObject.layer;

					//no way to guarantee that the locatable actually implements the clickable interface,
					//So i can't check on that. I have to do the next best it seems.
					boundingBox.gameObject.layer = _tooltipLayerMask;
					// Dictionary.Add throws if this collider is already a key, so each collider
					// may map to only one locatable.
					_colliderMap.Add(boundingBox, locatable);
					locatable.EventHandler.SubscribeToEvent(EventType.OnPreDespawn, OnDespawn);
					locatable.EventHandler.SubscribeToEvent(EventType.OnPreDestroy, OnDespawn);

					void OnDespawn(AbsorberEventData _)
					{
						// Restore original layer before despawn/destroy
						if (boundingBox != null)
						{
							boundingBox.gameObject.layer = originalLayer;
						}
						// Removing the mapping stops CheckArea from resolving the collider after
						// despawn.
						_colliderMap.Remove(boundingBox);
					}
				}

				RegisterContextOptions(locatable);
				this.MapLocatableAddedEvent?.Invoke(locatable);
				// The removed event is raised on kill, not on despawn or destroy.
				locatable.OnKill += InformOnKill;
			};
		}

		private void RegisterContextOptions(UniversalMapLocatable locatable)
		{
			//register context options
			if (locatable.UseDefaultContextOptions || locatable.AdditionalContextOptions.Count > 0)
			{
				locatable.OnContextAction += () =>
				{
					locatable.MapLocatableContextOptions.ActivateContextOptionsGroup(locatable, null, locatable.AdditionalContextOptions);
				};
			}
		}

		public HashSet<UniversalMapLocatable> GetMapLocatablesByTag(params string[] locatableTag)
		{
			// The method matches when the metadata "tag" equals any given tag. For example, a
			// locatable tagged "drawing" matches a call with ("drawing", "toolbox"). With no tags
			// the result is empty, and a new set is returned each call.
			return _activeLocatables.Where(x => x.metadata.TryGetValue("tag", out object? tag) && locatableTag.Contains(tag)).ToHashSet();
		}

		public IEnumerable<UniversalMapLocatable> GetAllMapLocatables(bool networkedOnly = true)
		{
			// With networkedOnly false, the caller gets the live set itself, so later additions
			// and removals show through.
			if (!networkedOnly)
				return _activeLocatables;
			return _activeLocatables.Where(x => x.baseBlueprint.IsNetworkedBlueprint);
		}

		/// <summary>
		/// Should be used if there is a Manager that controls 2+ of the same locatable.
		/// </summary>
		/// <param name="locatable"></param>
		public void DestroyMapLocatable(UniversalMapLocatable locatable)
		{
			if (locatable is IUnityDevice)
			{
				Logger.Warning(this, $"Attempted to destroy a UnityDevice {locatable}!");
				return;
			}
			// The explicit remove runs only when DestroyLocatable went ahead. It covers a
			// locatable whose event handlers did not already remove it.
			if (DestroyLocatable(locatable))
				_activeLocatables.Remove(locatable);
		}

		public UniversalMapLocatable? FindMapLocatableByGuid(long guid)
		{
			// A zero guid is treated as no guid. Otherwise the set is scanned in order for the
			// first match.
			if (guid == 0)
				return null;
			return _activeLocatables.FirstOrDefault(x => x != null && x.InstanceGuid == guid);
		}

		public void DestroyAllToolBoxItems(bool destroyGroups = true, bool destroyCameras = true)
		{
			if (destroyCameras)
			{
				// Passing destroyCameras adds "camera" to the tag values that are destroyed.
				DestroyByTag("tag", "toolbox", "camera");
			}
			else
			{
				DestroyByTag("tag", "toolbox");
			}

			if (destroyGroups)
			{
				//only needs to be server
				AbsorberNetworkSingleton<LocatableGroupingManager>.Instance.ClearAllGroups(false);
			}
		}

		public void DestroyAllDrawings()
		{
			DestroyByTag("tag", "drawing");
		}

		public void DestroyByTag(string metadataKey, params object[] metadataValue)
		{
			// The set is copied because DestroyMapLocatable removes entries while the loop runs.
			var tagCopy = new HashSet<UniversalMapLocatable>(_activeLocatables);
			foreach (UniversalMapLocatable locatable in tagCopy)
			{
				if (locatable.metadata.TryGetValue(metadataKey, out object? tag) && metadataValue.Contains(tag))
				{
					this.DestroyMapLocatable(locatable);
				}
			}
		}

#region Helpers

		private static bool DestroyLocatable(UniversalMapLocatable locatable)
		{
			// The method returns false for a null or already-destroyed locatable, and also for a
			// networked one that is not spawned. In those cases no events are raised.
			if (locatable == null || locatable.gameObject == null)
			{
				return false;
			}

			if (locatable.TryGetComponent(out NetworkObject networkObject))
			{
				//Server Side Checks
				if (networkObject.IsSpawned)
				{
					// The event fires before despawn, so handlers still see a live object when
					// they restore layers and drop entries.
					locatable.EventHandler.InvokeEvent(EventType.OnPreDespawn, new AbsorberEventData
					{
						Data = locatable,
						Type = EventType.OnPreDespawn
					});
					
					// The host despawns directly and destroys the object. A client asks the server
					// to despawn it through an RPC.
					if (AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.IsServerHost)
					{
						networkObject.Despawn(true);
					}
					else
					{
						AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.RequestObjectDespawn_ServerRpc(networkObject);
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				//Client side objects
				locatable.EventHandler.InvokeEvent(EventType.OnPreDestroy, new AbsorberEventData
				{
					Data = locatable,
					Type = EventType.OnPreDestroy
				});
				// Destroy is used in play mode; outside play mode Unity requires DestroyImmediate.
				if (Application.isPlaying)
				{
					Destroy(locatable.gameObject);
				}
				else
				{
					DestroyImmediate(locatable.gameObject);
				}
			}

			return true;
		}
		
		private void InformOnKill(IKillable killed)
		{
			// Kills of objects that are not map locatables are ignored.
			if (killed is not UniversalMapLocatable locatable)
				return;
			MapLocatableRemovedEvent?.Invoke(locatable);
		}
#endregion
	}
}
