using System;

namespace Magic.Helpers
{
    /// <summary>
    /// Marks a string field as a localization term, picked from the language source in the editor.
    /// </summary>
    public class I2TermAttribute : Attribute
    {
    }
}
