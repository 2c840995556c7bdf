/*
 * Hands out per-feature copies of one base blueprint from a Unity ObjectPool, so clones are reused
 * rather than made anew for each feature. Create clones the base with Instantiate. GetBlueprint
 * takes a clone and stamps it with the feature's symbol code and name. ReturnBlueprint puts it
 * back, and Dispose clears the pool. A caller holds a blueprint from GetBlueprint until it passes
 * it to ReturnBlueprint.
 */
#nullable enable
using System.Runtime.CompilerServices;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.ActiveFeatures;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.Pool;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Assets._Absorber.Infrastructure.Maps.Layers
{
    [AbsLog]
    public partial class ActiveVectorToBlueprintFactory : System.IDisposable
    {
        private static System.Lazy<ILogger> _loggerLazy = new(() =>
            ZLog.GetLogger<ActiveVectorToBlueprintFactory>());
        private readonly MapLocatableFactoryBlueprint _baseBlueprint;
        private readonly ObjectPool<MapLocatableFactoryBlueprint> _blueprintPool;

        public ActiveVectorToBlueprintFactory(MapLocatableFactoryBlueprint baseBlueprint)
        {
            _baseBlueprint = baseBlueprint;
            // The caller's base blueprint itself is changed here, not a copy.
            _baseBlueprint.IsDynamicBlueprint = true;
            
            // With collection check on, releasing a blueprint that is already pooled throws. 50 is
            // the starting capacity and 10000 the most idle blueprints kept; a release past that
            // destroys the blueprint through OnRemove.
            _blueprintPool = new(
                Create,
                OnGet,
                OnRelease,
                OnRemove,
                true,
                50,
                10000);
        }

        private void OnRemove(MapLocatableFactoryBlueprint obj)
        {
            UnityEngine.Object.Destroy(obj);
        }

        private void OnRelease(MapLocatableFactoryBlueprint obj)
        {
            obj.BlueprintName = "Temp";
        }

        private void OnGet(MapLocatableFactoryBlueprint obj)
        {
            
        }

        private MapLocatableFactoryBlueprint Create()
        {
            return UnityEngine.Object.Instantiate(_baseBlueprint);
        }

        public MapLocatableFactoryBlueprint GetBlueprint(ActiveFeature feature)
        {
            var bp = _blueprintPool.Get();
            bp.symbolIdentificationCode = feature.Properties.Sidc;
            bp.BlueprintName = $"{feature.Properties.Name.ToString()}";
            return bp;
        }

        public void ReturnBlueprint(MapLocatableFactoryBlueprint blueprint)
        {
            _blueprintPool.Release(blueprint);
        }

        public void Dispose()
        {
            _blueprintPool.Dispose();
        }
    }

}
