namespace CalriNia.VeldeLin.Definitions.UserInterface
{
    /// <summary>
    /// Base class to override for custom service options.
    /// </summary>
    public abstract class BaseToggleOption<T> : BaseServiceOption
    {
        /// <summary>
        /// Each subclass fixes T, and the value is stored in the asset with Icon and Active.
        /// </summary>
        public T Value;
    }
}
