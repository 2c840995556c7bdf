/*
 * Connects a serialized bindable ScriptableObject to the IDataContext on the same GameObject.
 * Awake either registers both with the BindingManager singleton under the asset's name, or assigns
 * the asset straight to the context's Source. OnDestroy undoes the registration only in the first
 * case.
 */
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using UnityEngine;

namespace Peppermint.DataBinding
{
    [HelpURL("https://docs.example/pages/Simple+UI+Data+Binding")]
    [AddComponentMenu("CalriNia/Data Binding/Data Context/SO Data Context Register")]
    public class SO_DataRegister : MonoBehaviour
    {
        #region Members

        public SerializedBindableScriptableObject SerializedBindableScriptableObject;

        /// <summary>
        /// OnDestroy reads this flag again instead of remembering what Awake did.
        /// </summary>
        public bool RegisterSourceToBindableManager = true;

        IDataContext dataContext;

        #endregion // Members

        #region Methods

        void Awake()
        {
            // Needs an IDataContext component on this GameObject. Without one, nothing is
            // registered.
            dataContext = GetComponent<IDataContext>();
            if (dataContext == null)
            {
                Debug.LogError("No data context", this);
                return;
            }

            if (RegisterSourceToBindableManager == true)
            {
                // Both calls use the asset's name as the key, so the source and the context are
                // registered under the same string.
                BindingManager.Instance.AddSource(SerializedBindableScriptableObject, SerializedBindableScriptableObject.name);
                BindingManager.Instance.AddDataContext(dataContext, SerializedBindableScriptableObject.name);
            }
            else
            {
                // This branch bypasses the manager, so OnDestroy has nothing to remove.
                dataContext.Source = SerializedBindableScriptableObject;
            }
        }

        private void OnDestroy()
        {
            // Removes the data context and the source added in Awake.
            if (RegisterSourceToBindableManager == true)
            {
                BindingManager.Instance.RemoveDataContext(dataContext);
                BindingManager.Instance.RemoveSource(SerializedBindableScriptableObject);
            }
        }

        #endregion // Methods
    }
}
