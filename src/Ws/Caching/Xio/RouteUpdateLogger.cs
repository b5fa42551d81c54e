/*
 * Collects distinct partition identifiers from route updates and logs them as one comma-separated
 * info message 30 seconds after a window opens. addPartitionIdentifier adds an id under a lock on
 * the shared list and starts a one-shot timer when none is pending. alarm, run on the timer
 * thread, joins the list, logs it, clears it and resets the pending flag, all under the same lock,
 * so the next id opens a new window.
 */
namespace IBM.Ws.Caching.Xio
{
    using System;
    using System.Text;
    using IBM.Ws.Caching;
    using IBM.Ws.Caching.Logging;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// This class is used to print aggregated route update messages to console.log
    /// </summary>
    internal class RouteUpdateLogger
    {
        /// <summary>
        /// To write logs
        /// </summary>
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger(
            "Client.XIO", "RouteUpdateLogger");

        /// <summary>
        /// Keeps track of all partition identifiers of received route updates
        /// </summary>
        private static IList<string> partitionIds = new List<string>();

        /// <summary>
        /// True while a timer is pending; volatile so the reset made on the timer thread is seen by
        /// callers on other threads.
        /// </summary>
        private static volatile bool alarmSet = false;

        /// <summary>
        /// This method is run when timer event is triggered. 
        /// </summary>
        /// <param name="state"></param>
        public static void alarm(Object state)
        {
            StringBuilder logLine = new StringBuilder();
            lock (partitionIds)
            {
                foreach (String current in partitionIds)
                {
                    // A comma goes before every id except the first, so the list {p1, p2} yields
                    // "p1,p2".
                    if (0 < logLine.Length)
                    {
                        logLine.Append(',');
                    }
                    logLine.Append(current);
                }
                string logString = logLine.ToString();
                if (logger.IsDebugEnabled) 
                {
                    logger.Debug("alarm: The size of the list is: " +partitionIds.Count);
                    logger.Debug("alarm: The full list of updates: " +logString);
                }
                logger.Info<string>(new MessageKey("RECEIVED_ROUTE_UPDATE_FROM_CONTAINER_CWOBJ1131"), logString);
                partitionIds.Clear();
                alarmSet = false;
            }
        }

        public static bool addPartitionIdentifier(string partID)
        {
            bool underAlarmingWindow = false;
            lock (partitionIds)
            {
                // Returns true only when the id is new in the current window; a duplicate is not
                // added and returns false.
                if (!partitionIds.Contains(partID))
                {
                    partitionIds.Add(partID);
                    underAlarmingWindow = true;
                }
            }
            if (!alarmSet)
            {
                // A due time of 30000 ms with an Infinite period makes the timer fire once.
                alarmTimer = new Timer(new TimerCallback(alarm), null,
                    30000, Timeout.Infinite);
                alarmSet = true;
            }
            return underAlarmingWindow;
        }

        /// <summary>
        /// Holds the most recently created timer.
        /// </summary>
        private static Timer alarmTimer;
    }
}
