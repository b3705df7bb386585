// Stand-in for I2 Localization: a language source, its languages and its terms with one translation per language.
using System;
using System.Collections.Generic;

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

        public int GetLanguageIndex(string language, bool AllowDiscartingRegion = true)
        {
            int index = mLanguages.FindIndex(l => string.Equals(l.Name, language, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && AllowDiscartingRegion)
            {
                string bare = WithoutRegion(language);
                index = mLanguages.FindIndex(l => string.Equals(WithoutRegion(l.Name), bare, StringComparison.OrdinalIgnoreCase));
            }
            return index;
        }

        public string GetTranslation(string term, string language)
        {
            TermData data = GetTermData(term);
            int index = GetLanguageIndex(language);
            return data != null && index >= 0 && index < data.Languages.Length ? data.Languages[index] : null;
        }

        private static string WithoutRegion(string language)
        {
            int open = language.IndexOf('(');
            return (open < 0 ? language : language.Substring(0, open)).Trim();
        }
    }
}
