/*
 * A base for manipulators that render a time value into the first argument of a LocalizedLabel's
 * template. Registration installs the subclass's template, filled by CalculateTimestamp. After
 * that, Refresh rewrites argument zero in place, and changing Format refreshes at once.
 */
using UnityEngine.Localization;
using UnityEngine.UIElements;
using _Absorber.AppUI.Builder.Elements.Locale;

namespace _Absorber.AppUI.Components.Feedbacks.Label.TimeLabels
{
    public abstract class DateTimeManipulator : Manipulator
    {
        #region Backing Fields

        /// <summary>
        /// Default "D", a DateTime format; a subclass that formats a TimeSpan sets its own default.
        /// </summary>
        private string _format = "D";

        #endregion

        #region Private Fields

        protected LocalizedLabel RealTarget;

        #endregion

        #region Properties

        protected abstract LocalizedString TemplateString { get; }

        public string Format
        {
            get => _format;
            set
            {
                _format = value;
                Refresh();
            }
        }

        #endregion

        #region Protected Overrides

        protected override void RegisterCallbacksOnTarget()
        {
            // Only a LocalizedLabel target is handled; any other target leaves RealTarget null,
            // and Refresh then does nothing.
            if (target is not LocalizedLabel label)
                return;

            RealTarget = label;
            // The template is created with one argument here, which later Refresh calls overwrite
            // at index 0.
            RealTarget.LocalizedText = TemplateString.WithArguments(CalculateTimestamp());
        }

        protected override void UnregisterCallbacksFromTarget() => RealTarget = null;
        protected abstract string CalculateTimestamp();

        #endregion

        #region Protected Methods

        protected virtual void Refresh()
        {
            // Setters can run before registration, as the subclass constructor does when it sets
            // Format, so Refresh does nothing until a label is attached.
            if (RealTarget == null)
                return;

            RealTarget.LocalizedText.Arguments[0] = CalculateTimestamp();
            RealTarget.LocalizedText.RefreshString();
        }

        #endregion
    }
}
