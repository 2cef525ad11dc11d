// Stand-in for the engine's language table (Quasar.Language): no table is shipped, so a key reads as itself.
using System.Collections.Generic;

namespace Quasar.Language
{
    /// <summary>
    /// The texts of the current language.
    /// </summary>
    public static class LanguageManager
    {
        /// <summary>
        /// A table of texts by key; a key with no entry gives the key itself.
        /// </summary>
        public class TextTable
        {
            private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

            /// <summary>The text of a key (the key itself when there is no entry).</summary>
            public string this[string key]
            {
                get
                {
                    string text;
                    if (key != null && texts.TryGetValue(key, out text))
                    {
                        return text;
                    }
                    return key;
                }
                set
                {
                    texts[key] = value;
                }
            }
        }

        /// <summary>The current table (empty: no language file is shipped).</summary>
        public static TextTable Texts { get; } = new TextTable();
    }

    /// <summary>
    /// String extension that translates a key.
    /// </summary>
    public static class LanguageExtender
    {
        /// <summary>The text of this key in the current language.</summary>
        public static string Translate(this string key)
        {
            return LanguageManager.Texts[key];
        }
    }
}
