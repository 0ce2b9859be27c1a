using System;

namespace MelveTia
{
    public static class StringExtensions
    {
        /// <summary>
        /// Splits on any of the separators and drops the empty parts, so "a;;b;" gives {"a","b"}.
        /// A null text gives an empty array.
        /// </summary>
        public static string[] SplitWithoutEmpty(this string text, params char[] separators)
        {
            if (text == null)
            {
                return new string[0];
            }
            return text.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
