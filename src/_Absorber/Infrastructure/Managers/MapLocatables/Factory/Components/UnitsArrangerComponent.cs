/*
 * Arranges a locatable's units with a serialized IUnitsArranger when its properties update.
 * InitComponent only subscribes. Each properties update calls BuildMultipleAssets, which warns and
 * stops when no arranger is set and skips locatables already arranged. After a successful
 * arrangement it records the locatable, so later updates do not arrange it again. A failed attempt
 * is not recorded, so the next update retries, and killing the locatable drops it from the set.
 */
using System.Collections.Generic;
using Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.UnitsArranger;
using Microsoft.Extensions.Logging;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components
{
    [AbsLog]
    [CreateAssetMenu(fileName = "ModelMultiplier", menuName = "ScriptableObjects/Factory/Components/ModelMultiplier", order = 1)]
    public partial class UnitsArrangerComponent : MapLocatableComponent
    {
        /// <summary>
        /// Odin serialization lets the asset store an interface-typed field, which Unity's own
        /// serializer cannot.
        /// </summary>
        [OdinSerialize] private IUnitsArranger unitsArranger;
        /// <summary>
        /// Shared by every locatable using this asset; an entry stays until its locatable is
        /// killed.
        /// </summary>
        private HashSet<UniversalMapLocatable> _createdLocatables = new();

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable) {
            mapLocatable.LocatableProperties.OnPropertiesUpdated += (() => {
                BuildMultipleAssets(blueprint, mapLocatable);
            });
        }

        private void BuildMultipleAssets(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable) {
            if (unitsArranger == null) {
                Logger.Warning(this, "Multiplier format is not assigned!");
                return;
            }
            if (_createdLocatables.Contains(mapLocatable)) {
                return;
            }
            bool result = unitsArranger.TryArrangeUnits(blueprint, mapLocatable);
            if (!result) {
                Logger.Warning(this, $"Failed to format {mapLocatable} positions");
                return;
            }

            // The kill hook is added only after success, paired with the Add below.
            mapLocatable.OnKill += _ => {
                _createdLocatables.Remove(mapLocatable);
            };
            _createdLocatables.Add(mapLocatable);
        }
    }
}
