/*
 * Copies the symbol identification code received for a device into its owner's identification
 * property, so the owner's stored identification follows the device's latest message.
 */
using System;
using System.Runtime.CompilerServices;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Services.NatoSymbology;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Microsoft.Extensions.Logging;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.SidcMessage
{
    [AbsLog]
    public partial class SidcMessageReceiver :
        DeviceMessageReceiver<SymbolIdentificationCode, SidcMessageHandler>
    {
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<SidcMessageReceiver>);

        protected override bool ServerUpdateOnly => true;

        protected override void ProcessMessageUpdate(SymbolIdentificationCode previousValue,
            SymbolIdentificationCode newValue)
        {
            // Updates that arrive before an owner is set are discarded.
            if (Owner == null)
            {
                return;
            }

            // If the owner already holds this exact code, the update is skipped, so an unchanged
            // value causes no property write.
            if (Owner.LocatableProperties.TryGetValueOfProperty(out MapLocatableIdentificationProperty hasProperty))
            {
                if (hasProperty.IdentificationCode == newValue)
                {
                    return;
                }
            }

            // A new property object holding only the code replaces the stored one through
            // UpdateValueOfProperty.
            var updateProperty = new MapLocatableIdentificationProperty()
            {
                IdentificationCode = newValue
            };
            
            Owner.LocatableProperties.UpdateValueOfProperty(updateProperty);
        }
    }
}
