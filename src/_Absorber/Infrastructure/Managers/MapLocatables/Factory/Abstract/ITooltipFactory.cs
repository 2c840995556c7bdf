using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Services.NatoSymbology;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract
{
    /// <summary>
    /// Builds the tooltip for an owner from its symbol identification code (SIDC), and updates a
    /// built tooltip when the code changes.
    /// </summary>
    public interface ITooltipFactory
    {
        ITooltip BuildTooltip(IKillable owner, SymbolIdentificationCode code);
        void UpdateTooltipIdentification(ITooltip tooltip, SymbolIdentificationCode code);
    }
}
