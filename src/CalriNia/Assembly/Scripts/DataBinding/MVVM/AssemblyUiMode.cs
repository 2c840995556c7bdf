namespace CalriNia.Assembly.Scripts.DataBinding.MVVM
{
    // Supported ui methods within the Assembly Application atm
    // -> Always add new methods to the end of the list so the corresponding binding will keep its value
    public enum AssemblyUiMode
    {
        /// <summary>
        /// Explicit numbers keep stored bindings stable, and None (0) is the unset value.
        /// </summary>
        None = 0,
        Admin = 1,
        TimeMarkers = 2,
        Training = 3
    }
}
