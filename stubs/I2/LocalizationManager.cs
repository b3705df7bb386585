// Stand-in for I2 Localization: looks terms up in the loaded language sources, keeps the current language and tells the game when it changes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        public static event OnLocalizeCallback OnLocalizeEvent;

        public static List<LanguageSourceData> Sources = new List<LanguageSourceData>();

        private static string currentLanguage = "English";

        /// <summary>
        /// Only a language that a loaded source holds is taken; any other value leaves the
        /// language as it was. A change re-localizes every Localize and raises OnLocalizeEvent.
        /// </summary>
        public static string CurrentLanguage
        {
            get => currentLanguage;
            set
            {
                string supported = GetSupportedLanguage(value);
                if (!string.IsNullOrEmpty(supported) && supported != currentLanguage)
                {
                    currentLanguage = supported;
                    LocalizeAll(true);
                }
            }
        }

        /// <summary>No source loaded, the first language, no listener.</summary>
        internal static void Reset()
        {
            Sources.Clear();
            currentLanguage = "English";
            OnLocalizeEvent = null;
        }

        public static void AddSource(LanguageSourceData source)
        {
            if (!Sources.Contains(source))
            {
                Sources.Add(source);
            }
        }

        /// <summary>Null when no loaded source translates the term into the language.</summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            if (string.IsNullOrEmpty(Term))
            {
                return null;
            }
            string language = overrideLanguage ?? currentLanguage;
            foreach (LanguageSourceData source in Sources)
            {
                string translation = source.GetTranslation(Term, language);
                if (!string.IsNullOrEmpty(translation))
                {
                    return translation;
                }
            }
            return null;
        }

        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            return GetTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage);
        }

        public static bool HasLanguage(string Language)
        {
            return GetSupportedLanguage(Language) != null;
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            List<string> languages = new List<string>();
            foreach (LanguageSourceData source in Sources)
            {
                foreach (LanguageData language in source.mLanguages)
                {
                    if (!languages.Contains(language.Name))
                    {
                        languages.Add(language.Name);
                    }
                }
            }
            return languages;
        }

        public static void LocalizeAll(bool Force = false)
        {
            foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>())
            {
                localize.OnLocalize(Force);
            }
            OnLocalizeEvent?.Invoke();
        }

        /// <summary>The source's own name for the language, matched whole or without its "(region)".</summary>
        private static string GetSupportedLanguage(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                return null;
            }
            foreach (LanguageSourceData source in Sources)
            {
                int index = source.GetLanguageIndex(language);
                if (index >= 0)
                {
                    return source.mLanguages[index].Name;
                }
            }
            return null;
        }
    }
}
