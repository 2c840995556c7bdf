namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// A user account property holding a single value.
    /// </summary>
    public interface ICalriNiaUserAccountProperty<T> : ICalriNiaUserAccountProperty
    {
        T Property { get; }
    }
}
