// Stand-in for I2 Localization (small working replacement): the known languages and the current
// language. Setting a language that is not known is ignored.
using System.Collections.Generic;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        /// <summary>Stand-in: the languages of the localization data (the names the game stores).</summary>
        public static List<string> Languages { get; } = new List<string> { "English(US)", "French(Canada)" };

        static string current = "English(US)";

        public static string CurrentLanguage
        {
            get => current;
            set { string known = Find(value, true); if (known != null) current = known; }
        }

        /// <summary>Exact name, or with <paramref name="allowDiscardingRegion"/> the same language in
        /// another region ("French(France)" finds "French(Canada)"). All known languages are enabled.</summary>
        public static bool HasLanguage(string language, bool allowDiscardingRegion = true, bool skipDisabled = true)
        {
            return Find(language, allowDiscardingRegion) != null;
        }

        static string Find(string language, bool allowDiscardingRegion)
        {
            if (string.IsNullOrEmpty(language)) return null;
            string exact = Languages.Find(l => l == language);
            if (exact != null || !allowDiscardingRegion) return exact;
            return Languages.Find(l => Base(l) == Base(language));
        }

        static string Base(string language)
        {
            int i = language.IndexOfAny(new[] { '(', '[' });
            return (i < 0 ? language : language.Substring(0, i)).Trim().ToLowerInvariant();
        }
    }
}
