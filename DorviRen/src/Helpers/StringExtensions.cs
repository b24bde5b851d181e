/*
 * Removes each listed character from a string by repeated replacement.
 */
using System;

namespace DorviRen.Helpers
{
    public static class StringExtensions
    {
        public static string RemoveAny(this string str, char[] charsToRemove)
        {
            // An empty array returns the input unchanged.
            foreach (char c in charsToRemove)
            {
                str = str.Replace(c.ToString(), String.Empty);
            }
            return str;
        }
    }
}
