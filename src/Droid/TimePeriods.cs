using System;

namespace SysaVia.Droid
{
    /// <summary>
    /// The periods of the list filters, in the order of the period spinners, and their date
    /// ranges. Weeks start on Monday. Both ends of a range are meant to be included, so a last day
    /// ends at its last tick, and rows stamped late on that day still fall inside.
    /// </summary>
    public static class TimePeriods
    {
        public const int CURRENTWEEK = 0;
        public const int LASTWEEK = 1;
        public const int CURRENTMONTH = 2;
        public const int LASTMONTH = 3;
        public const int NEXTMONTH = 4;
        /// <summary>
        /// No date range: the lists show everything not yet uploaded or still open.
        /// </summary>
        public const int ALL = 5;

        /// <summary>
        /// Date format shown after the weekday name in the lists.
        /// </summary>
        public const string shortDate = "dd.MM.yyyy";

        public static DateTime getFirstDayOfWeek()
        {
            DateTime today = DateTime.Today;
            // DayOfWeek counts from Sunday (0), so Monday gives 0 days back and Sunday 6.
            int daysSinceMonday = ((int)today.DayOfWeek + 6) % 7;
            return today.AddDays(-daysSinceMonday);
        }

        public static DateTime getLastDayOfWeek()
        {
            return EndOfDay(getFirstDayOfWeek().AddDays(6));
        }

        public static DateTime getFirstDayOfLastWeek()
        {
            return getFirstDayOfWeek().AddDays(-7);
        }

        public static DateTime getLastDayOfLastfWeek()
        {
            return EndOfDay(getFirstDayOfLastWeek().AddDays(6));
        }

        public static DateTime getFirstDayOfMonth()
        {
            DateTime today = DateTime.Today;
            return new DateTime(today.Year, today.Month, 1);
        }

        public static DateTime getLastDayOfMonth()
        {
            return EndOfDay(getFirstDayOfMonth().AddMonths(1).AddDays(-1));
        }

        public static DateTime getFirstDayOfLastMonth()
        {
            return getFirstDayOfMonth().AddMonths(-1);
        }

        public static DateTime getLastDayOfLastMonth()
        {
            return EndOfDay(getFirstDayOfMonth().AddDays(-1));
        }

        public static DateTime getFirstDayOfNextMonth()
        {
            return getFirstDayOfMonth().AddMonths(1);
        }

        public static DateTime getLastDayOfNextMonth()
        {
            return EndOfDay(getFirstDayOfNextMonth().AddMonths(1).AddDays(-1));
        }

        /// <summary>
        /// The last tick of the given day, e.g. 31.01 gives 31.01 23:59:59.9999999.
        /// </summary>
        static DateTime EndOfDay(DateTime day)
        {
            return day.Date.AddDays(1).AddTicks(-1);
        }
    }
}
