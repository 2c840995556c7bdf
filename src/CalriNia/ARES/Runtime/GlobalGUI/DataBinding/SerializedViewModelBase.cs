/*
 * Provides an abstract bindable ScriptableObject base for view models, adding nothing.
 */
namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding
{ 
    public abstract class SerializedViewModelBase: SerializedBindableScriptableObject { }
}
