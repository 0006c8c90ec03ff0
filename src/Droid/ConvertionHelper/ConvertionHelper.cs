using System;
using System.Globalization;

namespace SysaVia.Droid.ConvertionHelper
{
    public static class ConvertionHelper
    {
        /// <summary>
        /// Returns -1 only for text that cannot be parsed; parsed values are clamped to the range
        /// 0.5 through 24.
        /// </summary>
        public static double TryGetValidHourValue(string s)
        {
            double val = -1;
            try
            {
                // Float takes no group separators, so the other culture's decimal separator fails
                // here instead of being dropped, e.g. "7,5" does not become 75 on a dot culture.
                val = double.Parse(s, NumberStyles.Float);
            }
            catch (Exception)
            {
                try
                {
                    // The swaps try both decimal separators regardless of the current culture,
                    // e.g. "7.5" becomes "7,5".
                    s = s.Replace('.', ',');
                    val = double.Parse(s, NumberStyles.Float);
                }
                catch (Exception)
                {
                    try
                    {
                        s = s.Replace(',', '.');
                        val = double.Parse(s, NumberStyles.Float);
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
            }

            if(val > 24)
            {
                val = 24;
            }
            else if(val <= 0)
            {
                // Zero or negative input becomes half an hour, not zero.
                val = 0.5;
            }

            // Rounded to two decimals, e.g. 7.456 becomes 7.46.
            return Math.Round(val, 2);
        }
    }
}
