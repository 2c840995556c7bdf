using _Absorber.Core.Services.NatoSymbology;

namespace _Absorber.AppUI.Components.Field.Utils.UIDataConvertibles
{
    /// <summary>
    /// A UI value that is filled from, and written back to, a symbol identification code (SIDC);
    /// the code may be absent.
    /// </summary>
    public interface ISidcDataConvertible<TUIValue> : IDataConvertible<SymbolIdentificationCode?, TUIValue>
        where TUIValue : struct
    {
    }
}
