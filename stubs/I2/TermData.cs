// Stand-in for I2 Localization: a term and its translations, in the order of its source's languages.
using System;

namespace I2.Loc
{
    [Serializable]
    public class TermData
    {
        public string Term;
        public string[] Languages;
    }
}
