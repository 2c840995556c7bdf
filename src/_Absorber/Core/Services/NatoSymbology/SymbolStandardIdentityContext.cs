namespace _Absorber.Core.Services.NatoSymbology
{
    /// <summary>
    /// Context of the standard identity, the 3rd digit of a symbol identification code; the values
    /// are the digit.
    /// </summary>
    public enum SymbolStandardIdentityContext : byte
    {
        Reality = 0,
        Exercise = 1,
        Simulation = 2
    }
}
