// Stand-in for I2 Localization (small working replacement): the known languages and the current
// language. A language is known by its exact name or as the same language in another region
// ("French(France)" finds "French(Canada)"); setting one that is not known is ignored.
using System.Collections.Generic;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        /// <summary>The languages of the localization data (the names the game stores).</summary>
        private static readonly List<string> languages = new List<string> { "English(US)", "French(Canada)" };

        private static string current = "English(US)";

        public static string CurrentLanguage
        {
            get { return current; }
            set
            {
                string known = Find(value);
                if (known != null)
                {
                    current = known;
                }
            }
        }

        /// <summary>The game always allows discarding the region; all known languages are enabled.</summary>
        public static bool HasLanguage(string language, bool allowDiscardingRegion, bool skipDisabled)
        {
            return Find(language) != null;
        }

        private static string Find(string language)
        {
            if (language == null || languages.Contains(language))
            {
                return language;
            }
            string wanted = Base(language);
            return languages.Find(l => Base(l) == wanted);
        }

        private static string Base(string language)
        {
            int i = language.IndexOfAny(new char[] { '(', '[' });
            return (i < 0 ? language : language.Substring(0, i)).Trim().ToLowerInvariant();
        }
    }
}
