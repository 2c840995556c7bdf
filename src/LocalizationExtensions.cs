/*
 * Copies a LocalizedString and sets format arguments on the copy, so the cached original from the
 * locale classes stays unchanged. The tuple overload turns its pairs into a dictionary and passes
 * that on as one argument.
 */
using System.Linq;
using UnityEngine.Localization;

public static class LocalizationExtensions
{
    public static LocalizedString Clone(this LocalizedString localeString)
    {
        // Only the table and entry references are copied.
        return new LocalizedString(localeString.TableReference, localeString.TableEntryReference);
    }
    public static LocalizedString WithArguments(this LocalizedString text, params string[] args)
    {
        LocalizedString copy = text.Clone();
        copy.Arguments = args;
        return copy;
    }

    public static LocalizedString WithArguments(this LocalizedString text, System.Collections.Generic.IDictionary<string, string> args)
    {
        LocalizedString copy = text.Clone();
        copy.Arguments = new object[] { args };
        return copy;
    }
    
    public static LocalizedString WithArguments(this LocalizedString text, params (string key, string value)[] args)
    {
        // Repeated keys make ToDictionary throw.
        var dict = args.ToDictionary(pair => pair.key, pair => pair.value);
        return text.WithArguments(dict);
    }
}
