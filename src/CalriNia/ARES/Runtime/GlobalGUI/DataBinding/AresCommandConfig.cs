/*
 * Holds a command's enabled flag, current index and delegates. Execute passes this config to the
 * action so it can read or change IsEnabled and CurrentIndex. CanExecute checks only the optional
 * predicate and never IsEnabled.
 */
using System;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding
{
    [Serializable] public class AresCommandConfig
    {
        [FormerlySerializedAs("isEnabled")] public bool IsEnabled;
        [FormerlySerializedAs("currentIndex")] public int CurrentIndex;
    
        /// <summary>
        /// FormerlySerializedAs lets Unity load values saved under the listed names into this
        /// field.
        /// </summary>
        [FormerlySerializedAs("ExecuteAction")]
        [FormerlySerializedAs("executeAction")] private Action<AresCommandConfig>        _executeAction;
        [FormerlySerializedAs("CanExecuteAction")] [FormerlySerializedAs("canExecuteAction")]
        private Func<bool>        _canExecuteAction;

        public AresCommandConfig(Action<AresCommandConfig> execute, Func<bool> canExecute = null)
        {
            this._executeAction = execute ?? throw new ArgumentNullException(nameof (execute));
            this._canExecuteAction = canExecute;
        }

        public bool CanExecute()
        {
            return this._canExecuteAction == null || this._canExecuteAction();
        }

        public void Execute()
        {
            this._executeAction?.Invoke(this);
        }
    }

}
