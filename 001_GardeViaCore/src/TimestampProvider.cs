/*
 * Converts between DateTime values, whole seconds since 1970-01-01, and fractional years such as
 * 2014.5.
 */
using System;

namespace GardeVia.Core
{
    public static class TimestampProvider
    {
        /// <summary>
        /// A plain number string is returned as is. Otherwise a year-month-day string gives the
        /// year plus the fraction of that year elapsed at midnight of the day, so 2014-07-02, 182
        /// days in, gives 2014 + 182/365 ≈ 2014.4986.
        /// </summary>
        public static double FractionalYear(string date)
        {
            try
            {
                return double.Parse(date);
            }
            catch (Exception) { }

            // attempt to parse format "2014-01-02"
            var dashedFormat = date.Split('-');
            if (dashedFormat.Length != 3)
                throw new Exception("Invalid String Format");

            var year = int.Parse(dashedFormat[0]);
            var month = int.Parse(dashedFormat[1]);
            var day = int.Parse(dashedFormat[2]);

            var now = new DateTime(year, month, day);
            var start = new DateTime(year, 1, 1);
            var end = new DateTime(year + 1, 1, 1);

            var duration = end - start;

            return year + (((now - start).TotalDays) / duration.TotalDays);
        }

        public static readonly DateTime ReferenceDate = new DateTime(1970, 1, 1);
        public static DateTime FromSeconds(uint seconds)
        {
            return ReferenceDate.AddSeconds(seconds);
        }

        public static uint ToStandardTimestamp(DateTime dt)
        {
            // The cast to uint drops fractional seconds.
            return (uint)(dt - ReferenceDate).TotalSeconds;
        }

        public static DateTime DateFromDecimalYear(decimal decYear)
        {
            // make sure this is in UTC time!!!
            int[] monthDays = new int[13];
            int runningTotal = 0;
            int leapDay = 0;
            decimal decDoy;
            int year, doy, month, day;
            int intYear;

            // A zero input returns 0001-01-01 without further work.
            if (decYear == decimal.Zero)
            {
                year = 1;
                month = 1;
                day = 1;
                return new DateTime(year, month, day);
            }

            intYear = (int)Math.Floor(decYear);

            // Gregorian leap rule: divisible by 4 and not by 100, or divisible by 400.
            if (((intYear % 4) == 0 && (intYear % 100) > 0) || intYear % 400 == 0)
                leapDay = 1;

            decDoy = (decYear - intYear) * (365 + leapDay);
            decDoy += (decimal).5;
            // Adding one half and flooring rounds to the nearest whole day, and the +1 makes the
            // count one-based. For example, 2014.5 gives 182.5 + 0.5 = 183, so doy is 184.
            doy = (int)(Math.Floor(decDoy) + 1);
            if (doy > 365 + leapDay) // the last half day rounds to the next new year
                return new DateTime(intYear + 1, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            /* length of months */

            monthDays[0] = 0;
            monthDays[1] = 31;
            monthDays[2] = 28 + leapDay;
            monthDays[3] = 31;
            monthDays[4] = 30;
            monthDays[5] = 31;
            monthDays[6] = 30;
            monthDays[7] = 31;
            monthDays[8] = 31;
            monthDays[9] = 30;
            monthDays[10] = 31;
            monthDays[11] = 30;
            monthDays[12] = 31;

            month = -1;
            day = -1;

            for (int i = 1; i <= 12; i++)
            {
                runningTotal += monthDays[i];
                if (doy <= runningTotal)
                {
                    month = i;
                    // Subtracts the days before month i from doy. For doy 184 the loop stops at
                    // July (total 212) and gives day 31 - 28 = 3.
                    day = monthDays[i] - (runningTotal - doy);
                    break;
                }
            }

            return new DateTime(intYear, month, day, 0, 0, 0, DateTimeKind.Utc);
        }
    }
}
