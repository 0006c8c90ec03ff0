/*
 * Keeps the rating prompt state in the first Rating row: a use counter, the date last asked and an
 * AskAgain flag, all read through Get and written back through Common.Update.
 */
using System;
using System.Linq;
using Android.Util;
using SysaVia.Model;

namespace SysaVia.Data
{
    public static class RatingData
    {
        /// <summary>
        /// Expects a Rating row to already exist; with no row, rating is null.
        /// </summary>
        public static void IncrementCounter()
        {
            Rating rating = DbContext.connection.Table<Rating>().FirstOrDefault();
            rating.Counter = rating.Counter + 1;

            Common.Update(rating);
        }

        public static bool CounterIs15()
        {
            return Get().Counter == 15;
        }

        public static bool DaysIs60()
        {
          Rating rating = Get();
            // True only after the counter passes 15, the user has not opted out and at least 60
            // whole days have passed since Date. At exactly 15, CounterIs15 applies instead.
            if(rating.Counter > 15 && rating.AskAgain && DaysSinceLastAsked() >= 60)
            {
                return true;
            }

            return false;
        }

        public static Rating Get()
        {
            return DbContext.connection.Table<Rating>().FirstOrDefault();
        }

        public static void SetDate()
        {
            Rating rating = Get();
            rating.Date = DateTime.Now;
            Common.Update<Rating>(rating);
        }

        public static int DaysSinceLastAsked()
        { 
            DateTime lastasked = Get().Date;

            // TimeSpan.Days truncates, so 59 days and 23 hours gives 59.
            return (DateTime.Now - lastasked).Days;
        }

        public static void NeverAskAgain()
        {
            Rating r = Get();
            r.AskAgain = false;
            Common.Update<Rating>(r);
        }
    }
}
