/*
 * A ScriptableObject asset that holds an ordered list of context-menu options. It shows them as
 * one popup for a given context. Both activation methods first give each matching option the
 * context and run an optional per-option initializer, then create a ContextOptionPopup and show
 * it. The last popup opened is kept so CloseContext can close it.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.Popup;
using Absorber;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using UnityEngine;
using Debug = UnityEngine.Debug;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.UI.ContextMenu
{
    [CreateAssetMenu(fileName = "ContextOptionGroup", menuName = "ScriptableObjects/Absorber/ContextOptionGroup")]
    [AbsLog]
    public class ContextOptionGroup : SerializedScriptableObject
    {
        [SerializeField]
        private System.Collections.Generic.List<IContextMenuOption> _options = new();
        /// <summary>
        /// Only the most recent popup is tracked; opening another replaces the reference without
        /// closing the earlier one.
        /// </summary>
        private IPopupData _currentOptionsPopup;

        public System.Collections.Generic.List<IContextMenuOption> Options =>
            _options;

        public void ActivateExclusiveContextOptionsGroup<T>(T context, Action<IContextMenuOption<T>> additionalOptionInitialization = null)
        {
            // The explicitly typed foreach casts each option, so every entry must implement
            // IContextMenuOption<T> or the loop throws InvalidCastException.
            foreach (IContextMenuOption<T> option in _options)
            {
                // SetContext runs outside the try block, so an exception from it stops the loop
                // and no popup is shown.
                option.SetContext(context);
                try
                {
                    additionalOptionInitialization?.Invoke(option);
                }
                catch (Exception e)
                {
                    // An initializer failure is only logged; that option still appears and the
                    // loop continues.
                    Logger.Error(this, e.Message);
                }
            }

            _currentOptionsPopup = new ContextOptionPopup(_options);
            _currentOptionsPopup.Show();
        }

        public void ActivateContextOptionsGroup<T>(T context, Action<IContextMenuOption<T>> additionalOptionInitialization = null, System.Collections.Generic.IEnumerable<IContextMenuOption> additionalOptions = null)
        {
            foreach (var option in _options)
            {
                // Options of another context type are skipped here but still appear in the popup
                // without a new context.
                if (option is IContextMenuOption<T> tOption)
                {
                    tOption.SetContext(context);
                    try
                    {
                        additionalOptionInitialization?.Invoke(tOption);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(this, e.Message);
                    }
                }
            }

            // A copy is made, so the extra options are shown this time but never added to the
            // serialized _options.
            var allOptions = new System.Collections.Generic.List<IContextMenuOption>(_options);
            if (additionalOptions != null)
            {
                foreach (var option in additionalOptions)
                {
                    // Extra options get the context but not the initializer, and extras of other
                    // types are added as they are.
                    if (option is IContextMenuOption<T> tOption)
                        tOption.SetContext(context);
                    allOptions.Add(option);
                }
            }

            _currentOptionsPopup = new ContextOptionPopup(allOptions);
            _currentOptionsPopup.Show();
        }

        public void CloseContext()
        {
            // Safe to call when no popup is open; clearing the field makes repeated calls do
            // nothing.
            _currentOptionsPopup?.Close();
            _currentOptionsPopup = null;
        }
        
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ContextOptionGroup>());
        private static ILogger Logger => _loggerLazy.Value;

        #region Destroyed Fields

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ContextOptionGroup>());
        }

        #endregion
    }
}
