/*
 * Builds NATO symbol tooltips from a pool and keeps their frame and icon sprites in step with the
 * owner's identification code. BuildTooltip works out the code, takes a NatoTooltip from the pool,
 * binds it to the owner and applies sprites through UpdateTooltipIdentification. For
 * UniversalMapLocatable owners, it also subscribes to property updates, which recompute the code
 * from the base blueprint and refresh the sprites of the NatoTooltip registered on that locatable.
 */
#region

using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Services.Logging.Utility;
using _Absorber.Core.Services.NatoSymbology;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.Serialization;
using UnityEngine;

#endregion

namespace _Absorber.App.MapLocatables.Tooltip
{
    [AbsLog(AbsLogProfileKeys.TerrainComparer)]
    public class NatoTooltipFactory : TooltipFactoryBase, ITooltipFactory
    {
        private static readonly SymbolIdentificationCode DefaultCode = new("30011500000000000000");
        [OdinSerialize, SerializeField]
        private NatoTooltipSymbologyLookup _tooltipLookup;
        [OdinSerialize, SerializeField]
        private NatoTooltip _tooltipBasePrefab;
        
        private KillableComponentControllerPool _spritePool;

        public override GameObject BuildTooltip(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            var tooltip = BuildTooltip(mapLocatable, blueprint.symbolIdentificationCode);
            // Any name property on the locatable overwrites this label whenever the tooltip's own
            // property handler runs.
            tooltip.TooltipLabel = blueprint.BlueprintName;
            return tooltip.GameObject;
        }

        public override ITooltip BuildTooltip(IKillable owner, SymbolIdentificationCode code)
        {
            var identificationCode = code;
            if (owner is UniversalMapLocatable mapLocatable)
            {
                // A handler is added on every call, so each build for the same locatable adds
                // another refresh.
                mapLocatable.LocatableProperties.OnPropertiesUpdated += () =>
                {
                    OnMapLocatablePropertyUpdated(mapLocatable);
                };
                // An identification property with a value overrides the code that was passed in.
                identificationCode = GetIdentificationCode(mapLocatable, code);
            }
            // The pool is created on the first build, with a size of 100, from the base prefab.
            _spritePool ??= new KillableComponentControllerPool(100,_tooltipBasePrefab.gameObject);
            var tooltipSpriteObject = _spritePool.Get<NatoTooltip>(owner);
            // SetOwner registers the tooltip on the locatable, which is how
            // OnMapLocatablePropertyUpdated later finds it.
            tooltipSpriteObject.SetOwner(owner);
            UpdateTooltipIdentification(tooltipSpriteObject,identificationCode);
            return tooltipSpriteObject;
        }

        public override void UpdateTooltipIdentification(ITooltip iTooltip,SymbolIdentificationCode code)
        {
            if(iTooltip is not NatoTooltip tooltip)
            {
                return;
            }
            
            // If the lookup has no frame for the code, the frame for DefaultCode is used instead.
            // The icon has no such fallback.
            var spriteFrame = _tooltipLookup.GetFrame(code);
            if (spriteFrame == null)
            {
                spriteFrame = _tooltipLookup.GetFrame(DefaultCode); //if custom symbol - DNE
            }
            
            var spriteIcon = _tooltipLookup.GetMainIcon(code);
            
            tooltip.SetFrame(spriteFrame);
            tooltip.SetIconSprite(spriteIcon);
            
        }

        private void OnMapLocatablePropertyUpdated(UniversalMapLocatable mapLocatable)
        {
            // Starts from the base blueprint's code rather than the code first passed to
            // BuildTooltip.
            var identificationCode = GetIdentificationCode(mapLocatable, mapLocatable.baseBlueprint.symbolIdentificationCode);
            if(mapLocatable.TryGetMapLocatableComponent<NatoTooltip>(out  var tooltip))
            {
                UpdateTooltipIdentification(tooltip,identificationCode);
            }
        }
        
        private SymbolIdentificationCode GetIdentificationCode(UniversalMapLocatable mapLocatable,SymbolIdentificationCode code)
        {
            var identificationCode = code;
            // With no identification property, or one whose code is empty, the given code is
            // returned unchanged.
            if (!mapLocatable.LocatableProperties.TryGetValueOfProperty(out MapLocatableIdentificationProperty property))
            {
                return identificationCode;
            }
            if(property is not null)
            {
                if (property.IdentificationCode.HasValue)
                {
                    identificationCode = property.IdentificationCode.Value;
                }
            }

            return identificationCode;
        }

        ~NatoTooltipFactory()
        {
            // Disposes the pool only when the garbage collector finalizes the factory, and only if
            // a build created it.
            _spritePool?.Dispose();
        }

        #region Logger

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<NatoTooltipFactory>());
            }
        }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<NatoTooltipFactory>());
        private static ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}
