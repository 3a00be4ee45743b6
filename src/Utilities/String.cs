using System;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace FENLEVIA.App.Utilities
{
    public static class String
    {
        /// <summary>
        /// Usunięcie wszystkich znaków akcentowych
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string RemoveDiacritics(this string text)
        {
            try
            {
                // Null or empty input returns "", never null.
                if (string.IsNullOrEmpty(text)) return "";

                // FormD splits a letter such as "é" into "e" plus a combining mark, which the loop
                // drops, and FormC then recombines the rest. Letters with no decomposition, such
                // as "ł", pass through unchanged.
                string normalizedString = text.Normalize(NormalizationForm.FormD);
                var stringBuilder = new StringBuilder();

                foreach (char c in normalizedString)
                {
                    if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                        stringBuilder.Append(c);
                }

                return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
            }
            catch (Exception ex)
            {
                // On failure the text is returned unchanged after logging.
                Helpers.Crash.Log(ex, "MP.App.Utilities.String", MethodBase.GetCurrentMethod().Name);
                return text;
            }
        }

        /// <summary>
        /// Check Last Char is separator
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool CheckLastCharIsDot(this string s)
        {
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // True only when nothing follows the first decimal separator. With "," as separator,
            // "12," gives true and "12,5" gives false. Null input throws.
            return s.Contains(decimalSeparator) && string.IsNullOrEmpty(s.Split(System.Convert.ToChar(decimalSeparator))[1]);
        }

        /// <summary>
        /// Check if left Char is 0
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool CheckLastCharIsZero(this string s)
        {
            string charZero = "0";

            try
            {
                // With "." as separator, "1.50" gives true and "10" gives false because it has no
                // separator. Null input is caught and gives false.
                return s.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) && s.Contains(charZero) ? s[s.Length - 1].Equals(System.Convert.ToChar(charZero)) : false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Remove last char
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string RemoveLastChar(this string s)
        {
            // Empty or one-character input gives an empty string, and null throws.
            return s.Length - 1 > 0 ? s.Substring(0, s.Length - 1) : string.Empty;
        }

        /// <summary>
        /// Check Last Char is space Char
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool CheckLastCharIsSpace(this string s)
        {
            return s.Length > 0 && s[s.Length - 1] == ' ';
        }

        /// <summary>
        /// Format number for local cluture
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static string FormatNumber(this decimal v)
        {
            // Keeps up to six decimals, rounds beyond that, drops trailing zeros, and groups
            // thousands per the current culture. In en-US, 1234.5 becomes "1,234.5".
            return v.ToString("###,##0.######", CultureInfo.CurrentCulture);
        }
    }
}
