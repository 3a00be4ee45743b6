/*
 * Formats nullable dates for display; null or pre-1950 dates give an empty string.
 */
using System;
using System.Globalization;

namespace FENLEVIA.App.Utilities.Helpers
{
    public static class Date
    {
        public static string GetDateShort(DateTime? data)
        {
            if (!data.HasValue || data.Value.Year < 1950)
                return string.Empty;
            var dt = data.Value;
            return $"{dt.ToShortDateString()}";
        }

        /// <summary>
        /// Returns "yy.ww", with weeks starting Monday and the first four-day week as week 1.
        /// Monday to Wednesday dates move three days ahead, to Thursday or later of the same week.
        /// A January date in week 52 or later counts in the previous year.
        /// </summary>
        public static string GetSemanaAno(DateTime? data)
        {
            if (!data.HasValue || data.Value.Year < 1950)
                return string.Empty;
            var dt = data.Value;
            var day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(dt);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
            {
                dt = dt.AddDays(3);
            }

            var weekNum = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(dt, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
            var year = dt.Month == 1 && weekNum >= 52 ? dt.Year - 1 : dt.Year;
            return $"{year.ToString().Substring(2, 2)}.{weekNum:00}";
        }
    }
}
