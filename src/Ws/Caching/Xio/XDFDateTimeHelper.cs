using System;


#if ObjectGrid8_5
using IBM.Ws.Caching.Xio;
#else
#endif

namespace IBM.Ws.Caching.Xio 
{
    class XDFDateTimeHelper
    {
        public static DateTime UTCBaseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static TimeZone zone = TimeZone.CurrentTimeZone;
        public static TimeZoneInfo zoneInfo = TimeZoneInfo.Local;
        public static long minZoneOffsetTicks = 0;
        public static long maxZoneOffsetTicks = 0;
        public static bool minMaxInit = false;

        public static void initMinMax()
        {
            lock (zone)
            {
                DateTime minCSharpTime = new DateTime(900000000000L);
                TimeSpan minZoneOffsetTimeSpan = zone.GetUtcOffset(minCSharpTime);
                minZoneOffsetTicks = minZoneOffsetTimeSpan.Ticks;
                DateTime maxCSharpTime = new DateTime(DateTime.MaxValue.Ticks - 864000000000L - 36000000000L);
                maxZoneOffsetTicks = zone.GetUtcOffset(maxCSharpTime).Ticks;
                minMaxInit = true;
            }
        }
        /// <summary>
        ///Converts local time to utc time.
        /// </summary>
        /// <param name="time">The local time.</param>
        /// <returns>The converted time.</returns>
        /// <exception cref="System.ArgumentException">The fields in time are not specified as either Local or Utc.</exception>
        [Obsolete]
        public static DateTime ToLocalTime(DateTime time)
        {

            if (time.Kind == DateTimeKind.Local)
            {
                return time;
            }

            if (time.Kind == DateTimeKind.Utc)
            {
                DateTime dateTime = new DateTime(time.Ticks, DateTimeKind.Local);
                if (zone.IsDaylightSavingTime(dateTime))
                {
                    dateTime -= zone.GetDaylightChanges(time.Year).Delta;
                }
                dateTime += zone.GetUtcOffset(dateTime);
                return dateTime;
            }

            throw new ArgumentException("The source time zone cannot be determined.");
            
        }

        /// <summary>
        ///Converts Java MS Time stamp in UTC to C# local DateTime.
        /// </summary>
        /// <param name="javaMSinUTC">Java MS Time in UTC</param>
        /// <param name="naosec">nano seconds</param>
        ///<param name="timezoneOffsetInMin">Time zone offset of this date</param>
        /// <returns>C# Local Time.</returns>
        /// <exception cref="System.ArgumentException">The fields in time are not specified as either Local or Utc.</exception>
        //Deprecated by new serializer
        [Obsolete]
        public static DateTime ConvertUtcJavaMiliSecondToLocalDateTime(long javaMSinUTC, long naosec, int timezoneOffsetInMin)
        {
            try
            {
                DateTime utcDateTime = UTCBaseTime.Add(new TimeSpan(javaMSinUTC * 10000));
                utcDateTime = utcDateTime.Add(new TimeSpan(naosec / 100));
                DateTime dateTimeInUtcKind = DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc);

                if (timezoneOffsetInMin == 0)
                {
                    TimeSpan tsZoneOffset = zone.GetUtcOffset(new DateTime(utcDateTime.Ticks, DateTimeKind.Local));
                    if (tsZoneOffset != TimeSpan.Zero)
                    {
                        return dateTimeInUtcKind;
                    }
                }
                DateTime dateTimeUTC = ToLocalTime(dateTimeInUtcKind);

                return dateTimeUTC;
            }
            catch (ArgumentOutOfRangeException)
            {
                TimeSpan dayLightOffset = TimeSpan.Zero;

                try
                {
                    if (!minMaxInit)
                    {
                        initMinMax();
                    }

                    long zoneOffset;

                    if (javaMSinUTC < 0)
                    {
                        zoneOffset = minZoneOffsetTicks;
                        if (zone.IsDaylightSavingTime(DateTime.MinValue))
                        {
                            dayLightOffset = zone.GetDaylightChanges(1).Delta;
                        }
                    }
                    else
                    {
                        zoneOffset = maxZoneOffsetTicks;
                        if (zone.IsDaylightSavingTime(DateTime.MaxValue))
                        {
                            dayLightOffset = zone.GetDaylightChanges(9999).Delta;
                        }
                    }

                    DateTime cSharpTime = UTCBaseTime.Add(new TimeSpan(javaMSinUTC * 10000 + zoneOffset - dayLightOffset.Ticks + naosec / 100));
                    DateTime cSharpDateTime = DateTime.SpecifyKind(cSharpTime, DateTimeKind.Local);

                    return cSharpDateTime;
                }
                catch (ArgumentOutOfRangeException)
                {
                    DateTime tmpMax;

                    if (javaMSinUTC > 0)
                    {
                        tmpMax = DateTime.SpecifyKind(DateTime.MaxValue, DateTimeKind.Local);
                    }
                    else
                    {
                        tmpMax = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Local);
                    }

                    return tmpMax;
                }
            }
        }

        /// <summary>
        /// Gets the Java MS, Nano second and Timezone offer in minutes and create three element array.
        /// </summary>
        /// <param name="dateTime">C# Local Time</param>
        ///<returns>long[0]=JavaMS, long[1]=NanoSecond, long[2]=TimeZoneOffset</returns>
        //Deprecated by new serializer
        [Obsolete]
        public static long[] ConvertLocalDateTimeToUtcJava(DateTime dateTime)
        {
            TimeSpan zoneOffset = zone.GetUtcOffset(dateTime);
            DateTime newtime = dateTime;
            TimeSpan daylightOffset = TimeSpan.Zero;
            long[] JavaUtc = new long[3];

            try
            {
                if (zone.IsDaylightSavingTime(dateTime))
                {
                    daylightOffset = zone.GetDaylightChanges(dateTime.Year).Delta;
                }

                newtime = newtime - zoneOffset;
                newtime = DateTime.SpecifyKind(newtime, DateTimeKind.Utc);
                long tmptimems = newtime.Ticks - UTCBaseTime.Ticks + daylightOffset.Ticks;

                TimeSpan tmptimesp = new TimeSpan(tmptimems);
                long tmptimer = (long)tmptimesp.TotalMilliseconds;

                long tmpnano = tmptimems * 100L - tmptimer * 1000000;

                //Java MS
                JavaUtc[0] = tmptimer;
                //ns
                JavaUtc[1] = tmpnano;
                JavaUtc[2] = (long)(-zoneOffset.TotalMinutes);
            }
            catch (ArgumentOutOfRangeException)
            {
                newtime = DateTime.SpecifyKind(newtime, DateTimeKind.Utc);
                long tmptimems = newtime.Ticks - UTCBaseTime.Ticks - zoneOffset.Ticks + daylightOffset.Ticks;
                TimeSpan tmptimesp = new TimeSpan(tmptimems);
                long tmptimer = (long)tmptimesp.TotalMilliseconds;
                long tmpnano = tmptimems * 100L - tmptimer * 1000000;

                //Java MS
                JavaUtc[0] = tmptimer;
                //ns
                JavaUtc[1] = tmpnano;
                JavaUtc[2] = (long)(-zoneOffset.TotalMinutes);
            }

            return JavaUtc;
        }

        public static long[] ConvertDateTimeToJavaUTC_V2(DateTime dateTime)
        {
            long jTicks = 0L;

            if (dateTime.Kind == DateTimeKind.Utc)
            {
                jTicks = dateTime.Ticks;
            }
            else
            {
                jTicks = dateTime.Ticks - zoneInfo.GetUtcOffset(dateTime).Ticks;
            }

            long tmptimems = jTicks - UTCBaseTime.Ticks;
            TimeSpan tmptimesp = new TimeSpan(tmptimems);
            long tmptimer = (long)tmptimesp.TotalMilliseconds;
            long tmpnano = tmptimems * 100L - tmptimer * 1000000;

            return new long[] { tmptimer, tmpnano };
        }

        public static DateTime ConvertDatetimeV2ToCSharpType(long javaMSinUTC, long naosec, int dateKind)
        {
            DateTimeKind kind;
            if (dateKind == (int)DateTimeKindInfo.Utc)
            {
                kind = DateTimeKind.Utc;
            }
            else if (dateKind == (int)DateTimeKindInfo.Unspecified)
            {
                kind = DateTimeKind.Unspecified;
            }
            else
            {
                kind = DateTimeKind.Local;
            }
            try
            {
                DateTime utcDateTime = UTCBaseTime.Add(new TimeSpan(javaMSinUTC * 10000));
                utcDateTime = utcDateTime.Add(new TimeSpan(naosec / 100));
                if (dateKind == (int)DateTimeKindInfo.Local || dateKind == (int)DateTimeKindInfo.Unspecified)
                {
                    utcDateTime = zone.ToLocalTime(utcDateTime);
                    utcDateTime = DateTime.SpecifyKind(utcDateTime, kind);
                }

                return utcDateTime;
            }
            catch (ArgumentOutOfRangeException)
            {
                TimeSpan dayLightOffset = TimeSpan.Zero;

                try
                {
                    if (!minMaxInit)
                    {
                        initMinMax();
                    }

                    long zoneOffset;

                    if (javaMSinUTC < 0)
                    {
                        zoneOffset = minZoneOffsetTicks;
                        if (zoneInfo.IsDaylightSavingTime(DateTime.MinValue))
                        {
                            dayLightOffset = zone.GetDaylightChanges(1).Delta;
                        }
                    }
                    else
                    {
                        zoneOffset = maxZoneOffsetTicks;
                        if (zoneInfo.IsDaylightSavingTime(DateTime.MaxValue))
                        {
                            dayLightOffset = zone.GetDaylightChanges(9999).Delta;
                        }
                    }

                    DateTime cSharpTime = UTCBaseTime.Add(new TimeSpan(javaMSinUTC * 10000 + zoneOffset - dayLightOffset.Ticks + naosec / 100));
                    DateTime cSharpDateTime = DateTime.SpecifyKind(cSharpTime, kind);

                    return cSharpDateTime;
                }
                catch (ArgumentOutOfRangeException)
                {
                    DateTime tmpMax;

                    if (javaMSinUTC > 0)
                    {
                        tmpMax = DateTime.SpecifyKind(DateTime.MaxValue, kind);
                    }
                    else
                    {
                        tmpMax = DateTime.SpecifyKind(DateTime.MinValue, kind);
                    }

                    return tmpMax;
                }
            }
        }
    }
}
