/*
 * Turns a configured age into a cutoff time: GetPruningDateFilter steps back from the current
 * local time by years, months, days, then hours.
 */
using System;

namespace IBM.Ws.Caching.LogFilePruner
{
    internal class PruningAgeFilter
    {
        public PruningAgeFilter(int dyears, int dmonths, int ddays, int dhours)
        {
            // Each delta is stored negated, so the Add calls in GetPruningDateFilter move the time
            // backwards; for example, 60 days becomes -60.
            deltaYears = dyears * -1;
            deltaMonths = dmonths * -1;
            deltaHours = dhours * -1;
            deltaDays = ddays * -1;
        }

        public PruningAgeFilter(TimeSpan tspan)
        {
            deltaYears = 0;
            deltaMonths = 0;
            // The days are truncated and Hours is only the 0–23 part, so 2.5 days gives 2 days and
            // 12 hours. Minutes and seconds are dropped.
            deltaDays = (int)tspan.TotalDays * -1;
            deltaHours = tspan.Hours * -1;
        }

        public DateTime GetPruningDateFilter()
        {
            // A fresh value on every call, so the cutoff moves with the clock. Each AddMonths
            // clamps the day of the month, so the order of the steps can shift the result by a
            // day.
            DateTime now = DateTime.Now;
            DateTime deltaYearNow = now.AddYears(deltaYears);
            DateTime deltaYearDeltaMonthNow = deltaYearNow.AddMonths(deltaMonths);
            DateTime deltaYearDeltaMonthDeltaDayNow = deltaYearDeltaMonthNow.AddDays(deltaDays);
            DateTime deltaYearDeltaMonthDeltaDayDeltaHourNow = deltaYearDeltaMonthDeltaDayNow.AddHours(deltaHours);
            return deltaYearDeltaMonthDeltaDayDeltaHourNow;
        }

        private int deltaYears;
        private int deltaMonths;
        private int deltaDays;
        private int deltaHours;
    }
}
