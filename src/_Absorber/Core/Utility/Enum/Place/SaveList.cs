namespace _Absorber.Core.Utility.Enum.Place
{
    /// <summary>
    /// The two saved-place lists.
    /// </summary>
    public enum SaveList
    {
        Recent,
        Favourites
    }
}
