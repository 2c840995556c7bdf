/*
 * Provides a concrete bindable ScriptableObject base for models, adding nothing.
 */
namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding
{ 
    public class SerializedModelBase: SerializedBindableScriptableObject { }
}
