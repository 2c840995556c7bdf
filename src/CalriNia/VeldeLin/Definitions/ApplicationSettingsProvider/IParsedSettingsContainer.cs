/*
 * The parsed settings of one category, exposed as a ReadOnlyDictionary that callers cannot modify
 * through, plus a multi-user flag.
 */
using System.Collections.ObjectModel;

namespace CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider
{
    public interface IParsedSettingsContainer
    {
        #region proeprties

        string Category { get; }
        ReadOnlyDictionary<string, object> Settings { get; }
        bool IsMultiUserSettings { get; }

        #endregion
    }
}
