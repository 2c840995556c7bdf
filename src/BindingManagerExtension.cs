/*
 * Registers a binding source with a BindingManager, named after its runtime type's simple name.
 */
using JetBrains.Annotations;
using Peppermint.DataBinding;

public static class BindingManagerExtension
{
    public static void AddSource(this BindingManager manager, object source)
    {
        manager.AddSource(source, source.GetType().Name);
    }
}
