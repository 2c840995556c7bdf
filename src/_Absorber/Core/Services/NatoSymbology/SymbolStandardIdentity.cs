namespace _Absorber.Core.Services.NatoSymbology
{
    /// <summary>
    /// Standard identity (affiliation), the 4th digit of a symbol identification code; the values
    /// are the digit.
    /// </summary>
    public enum SymbolStandardIdentity : byte
    {
        Pending = 0,
        Unknown = 1,
        AssumeFriend = 2,
        Friend = 3,
        Neutral = 4,
        SuspectedJoker = 5,
        Hostile = 6
    }
}
