// Stand-in for I2 Localization: a language of a source, by name and code.
using System;

namespace I2.Loc
{
    [Serializable]
    public class LanguageData
    {
        public string Name;
        public string Code;
    }
}
