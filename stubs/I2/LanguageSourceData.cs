// Stand-in for I2 Localization: a language source, its languages and its terms with one translation per language.
using System;
using System.Collections.Generic;
using System.Linq;

namespace I2.Loc
{
    [Serializable]
    public class LanguageSourceData
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();

        public List<TermData> mTerms = new List<TermData>();

        public void AddLanguage(string LanguageName, string LanguageCode)
        {
            if (GetLanguageIndex(LanguageName, false) >= 0)
            {
                return;
            }
            mLanguages.Add(new LanguageData { Name = LanguageName, Code = LanguageCode });
            foreach (TermData term in mTerms)
            {
                Array.Resize(ref term.Languages, mLanguages.Count);
            }
        }

        public TermData AddTerm(string term)
        {
            TermData data = GetTermData(term);
            if (data == null)
            {
                data = new TermData { Term = term, Languages = new string[mLanguages.Count] };
                mTerms.Add(data);
            }
            return data;
        }

        public TermData GetTermData(string term)
        {
            return mTerms.Find(t => t.Term == term);
        }

        /// <summary>
        /// The language of that name; else, when AllowDiscartingRegion, the one sharing the most
        /// words with it ("English (Canada)" or "Languages/English" finds "English").
        /// </summary>
        public int GetLanguageIndex(string language, bool AllowDiscartingRegion = true)
        {
            int index = mLanguages.FindIndex(l => string.Equals(l.Name, language, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && AllowDiscartingRegion)
            {
                int best = 0;
                for (int i = 0; i < mLanguages.Count; i++)
                {
                    int common = CommonWords(mLanguages[i].Name, language);
                    if (common > best)
                    {
                        best = common;
                        index = i;
                    }
                }
            }
            return index;
        }

        public string GetTranslation(string term, string language)
        {
            TermData data = GetTermData(term);
            int index = GetLanguageIndex(language);
            return data != null && index >= 0 && index < data.Languages.Length ? data.Languages[index] : null;
        }

        private static int CommonWords(string language1, string language2)
        {
            if (string.IsNullOrEmpty(language1) || string.IsNullOrEmpty(language2))
            {
                return 0;
            }
            char[] separators = "( )-/\\".ToCharArray();
            string[] words1 = language1.ToLowerInvariant().Split(separators, StringSplitOptions.RemoveEmptyEntries);
            string[] words2 = language2.ToLowerInvariant().Split(separators, StringSplitOptions.RemoveEmptyEntries);
            return words1.Count(w => words2.Contains(w)) + words2.Count(w => words1.Contains(w));
        }
    }
}
