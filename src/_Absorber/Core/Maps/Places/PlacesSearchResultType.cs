/*
 * Outcome of a place search; Error is zero, so an unset result reads as Error.
 */
namespace _Absorber.Core.Maps.Places
{
    public enum PlacesSearchResultType
    {
        Error,
        Found
    }
}
