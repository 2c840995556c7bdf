namespace _Absorber.App.Visual.Abstractions
{
    /// <summary>
    /// A layout that arranges the entries of a content list in a grid: told to lay its children
    /// out again after they changed, with a settable number of columns.
    /// </summary>
    public interface IGridCollection
    {
        void UpdateCollection();
        int Column { get; set; }
    }
}
