/*
 * Builds URLs by expanding a template against a case-insensitive dictionary of substitutes. The
 * base class seeds FileServerPath from settings, an optional ApiKey and extra entries, and the
 * Mercator subclass adds x, y and z tile indices. Every expansion and every temporary change to
 * Substitutes happens under FormatLock, so callers sharing one formatter don't see each other's
 * values mid-call.
 */
using System;
using System.Collections.Generic;
using Std;

namespace _Absorber.Core.Utility.UriTemplate
{
    public class DefaultUrlTemplateFormatter
    {
        protected const string ApiKeyKey         = "ApiKey";
        protected const string FileServerPathKey = "FileServerPath";

        protected readonly string                            APIKey;
        protected readonly Dictionary<string, object>        Substitutes = new(StringComparer.OrdinalIgnoreCase);
        protected readonly object                            FormatLock  = new();
        public readonly    string                            Template;

        public DefaultUrlTemplateFormatter(string template, string apiKey)
        {
            var fileServerPath = Settings.Raw.DataPath.FileServerPath.TrimEnd('/');
            Substitutes.Add(FileServerPathKey, fileServerPath);
            // With a null or empty key, neither APIKey nor the ApiKey substitute is set.
            if (!string.IsNullOrEmpty(apiKey))
            {
                APIKey = apiKey;
                Substitutes[ApiKeyKey] = apiKey;
            }

            Template = template;
        }

        public DefaultUrlTemplateFormatter(string template, string apiKey, IEnumerable<UrlExtensionEntry> entryList) : this(template, apiKey)
        {
            if (entryList == null)
            {
                return;
            }

            foreach (var (entryKey, entryValue) in entryList)
            {
                // Indexer assignment lets entries override earlier keys, including FileServerPath,
                // rather than throwing on duplicates; matching ignores case.
                Substitutes[entryKey] = entryValue;
            }
        }

        public virtual string Format()
        {
            lock (FormatLock)
            {
                return Std.UriTemplate.Expand(Template, Substitutes);
            }
        }

        public string FormatExample()
        {
            // The lock is reentrant, so the nested lock inside Format on the same thread does not
            // deadlock.
            lock (FormatLock)
            {
                // Puts the placeholder "secret" in place of the real key to give a shareable
                // example URL, then puts the stored key back.
                Substitutes[ApiKeyKey] = "secret";
                var result = Format();
                if (APIKey != null)
                {
                    Substitutes[ApiKeyKey] = APIKey;
                }

                return result;
            }
        }
        
        public readonly record struct UrlExtensionEntry(string EntryKey, object EntryValue)
        {
            public string  EntryKey   { get; init; } = EntryKey;
            public object  EntryValue { get; init; } = EntryValue;
        }
    }
    
    public class MercatorUrlTemplateFormatter : DefaultUrlTemplateFormatter
    {
        private const string XKey = "x";
        private const string YKey = "y";
        private const string ZKey = "z";

        public MercatorUrlTemplateFormatter(string template, string apiKey = null) : base(template, apiKey)
        {
            // Seeds the tile indices with 0 so the parameterless Format can expand before any tile
            // is requested.
            Substitutes.Add(XKey, 0);
            Substitutes.Add(YKey, 0);
            Substitutes.Add(ZKey, 0);
        }

        public string Format(int x, int y, int z)
        {
            lock (FormatLock)
            {
                // The values stay in Substitutes after the call, so a later parameterless Format
                // reuses the last tile, e.g. z=2, x=3, y=5.
                Substitutes[XKey] = x;
                Substitutes[YKey] = y;
                Substitutes[ZKey] = z;

                return Std.UriTemplate.Expand(Template, Substitutes);
            }
        }

        public string FormatExample(int x, int y, int z)
        {
            lock (FormatLock)
            {
                Substitutes[ApiKeyKey] = "secret";
                var result = Format(x, y, z);
                if (APIKey != null)
                {
                    Substitutes[ApiKeyKey] = APIKey;
                }

                return result;
            }
        }
    }
    
}
