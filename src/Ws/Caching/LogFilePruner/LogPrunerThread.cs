/*
 * Runs a pruning loop that never returns, shared between processes through an exclusive lock on
 * one file in the parent of the logger's directory. Each pass creates the lock file, opens it with
 * no sharing, and then enters one of two endless trigger loops: size-based when a maximum total
 * size is set, interval-based otherwise. While such a loop runs the stream stays open, so other
 * processes fail to open the file. They log at debug level and retry after LogPruningInterval.
 * Results are read back from the single FilePruner after each prune and sent to the log.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Properties;

namespace IBM.Ws.Caching.LogFilePruner
{
    internal class LogPrunerThread
    {
        #region Public Methods
        /// <summary>
        /// Reads LOGGER.LogDir, so the logger's directory must already be set before construction.
        /// </summary>
        public LogPrunerThread(ClientProperties props)
        {
            this._props = props;

            // The the top-level logging directory and create the fullname of the log pruning lock file
            _topLogDir = LOGGER.LogDir.Substring(0, LOGGER.LogDir.LastIndexOfAny(new char[] { '\\', '/' }));
            // _topLogDir, set just above, is LogDir cut at its last slash or backslash; for
            // "logs/juser1" it is "logs". A LogDir with no separator gives index -1, and Substring
            // throws ArgumentOutOfRangeException. The lock file then sits directly inside
            // _topLogDir.
            _pruneLockFullLockFilename = _topLogDir + Path.DirectorySeparatorChar + PRUNE_LOCK_FILENAME;
            // The three-argument FilePruner constructor first runs the default one and then
            // replaces its patterns and its 60-day filter. Only the patterns and age from the
            // properties are used.
            _filePruner = new FilePruner(_props.LogPruningFileFilters, _props.LogPruningDirectoryFilters, 
                                           new PruningAgeFilter(_props.LogPruningMaxLogfileAge));
        }

        /// <summary>
        /// Meant as a thread body: the outer loop has no exit, so a call never returns unless
        /// something outside this code stops the thread.
        /// </summary>
        public void LogPrunerThreadStart()
        {
            bool firstTimeLockFailure = false;
            if(LOGGER.IsEntryEnabled)
                LOGGER.Entry("LogPrunerThreadStart: TID={0}, Lock File='{1}'",
                                Thread.CurrentThread.ManagedThreadId, _pruneLockFullLockFilename);

            while (true)
            {
                // Try to get the exclusive lock on the lock file
                firstTimeLockFailure = false;

                try
                {
                    CreatePruneLockFile();

                    // FileShare.None makes this open fail with an exception in any other process
                    // while the stream is held. The using block is what releases the lock, either
                    // on an exception or never, because the trigger loops do not return.
                    using (FileStream stream = File.Open(_pruneLockFullLockFilename, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    {
                        try
                        {
                            FileInfo writeablelockFileInfo = new FileInfo(_pruneLockFullLockFilename);
                            writeablelockFileInfo.Refresh();
                            if (LOGGER.IsTraceEnabled)
                                LOGGER.Trace("LogPrunerThreadStart: File lock obtained for '{0}'; last lock write {1}, last lock access {2}",
                                                _pruneLockFullLockFilename, writeablelockFileInfo.LastWriteTime, writeablelockFileInfo.LastAccessTime);

                            // A positive maximum total size picks the size trigger. Zero or
                            // negative picks the fixed interval.
                            if (_props.LogPruningMaxTotalLogSize > 0)
                                PruneTriggerBasedOnTotalLogSize();
                            else
                                PruneTriggerBasedOnInterval();
                        }
                        catch (Exception e)
                        {
                            if (LOGGER.IsFFDCEnabled)
                                LOGGER.FirstFail("LogPrunerThreadStart: TID={0}.  Unexpected exception during pruning. {1}",
                                                    Thread.CurrentThread.ManagedThreadId, e);

                            // Always dump the pruning details in case of error
                            LogPruningResults();

                            // Setting the flag stops the outer catch from logging this same
                            // exception again as a lock failure. The rethrow leaves the using
                            // block, which closes the stream and frees the lock for other
                            // processes before the sleep.
                            firstTimeLockFailure = true;
                            throw;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Note: this exception is thrown *almost every time this runs* due to the file lock being
                    // locked by the file pruner; hence, it's always logged at debug level.
                    if (!firstTimeLockFailure)
                        if (LOGGER.IsDebugEnabled)
                            LOGGER.Debug("LogPrunerThreadStart: TID={0} Unable to lock file '{1}' {2}",
                                Thread.CurrentThread.ManagedThreadId, _pruneLockFullLockFilename, e);
                }

                // Stop all log pruning for a single process while keeping other pruning processes from starting a prune
                if (LOGGER.IsTraceEnabled)
                    LOGGER.Trace("LogPrunerThreadStart: TID={0} Waiting {1} until next pruning lock attempt",
                                    Thread.CurrentThread.ManagedThreadId, _props.LogPruningInterval);

                // After a lock failure or a pruning error, the next attempt waits one full
                // LogPruningInterval.
                Thread.Sleep(_props.LogPruningInterval);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// File.Create makes the file, or truncates an existing one to zero length, and it is
        /// closed again at once. If another process holds the file open without sharing, Create
        /// throws, and the outer catch in LogPrunerThreadStart treats that as a failed lock.
        /// </summary>
        private void CreatePruneLockFile()
        {
            FileStream fs = null;
            try
            {
                fs = File.Create(_pruneLockFullLockFilename);
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
        }

        /// <summary>
        /// Never returns. It checks the size, prunes only when it is at or above the limit, and
        /// sleeps LogPruningTriggerCheckInterval between checks, holding the lock throughout.
        /// </summary>
        private void PruneTriggerBasedOnTotalLogSize()
        {
            if (LOGGER.IsEntryEnabled)
                LOGGER.Entry("PruneTriggerBasedOnTotalLogSize: TID={0}, Log dir='{1}'", 
                                Thread.CurrentThread.ManagedThreadId, _topLogDir);

            // Continue pruning until the total log size is less than the maximum
            while (true)
            {
                // Integer division truncates: 1,572,864 bytes gives 1 MB. A total just under a
                // whole MB counts as the lower value.
                long totalLogSizeMB = _filePruner.GetTotalLogFileSizeInMB(_topLogDir);
                if (LOGGER.IsTraceEnabled)
                    LOGGER.Trace("PruneTriggerBasedOnTotalLogSize: Current total log size is {0}", totalLogSizeMB);

                if (totalLogSizeMB >= _props.LogPruningMaxTotalLogSize)
                {
                    if (LOGGER.IsDebugEnabled)
                        LOGGER.Debug("PruneTriggerBasedOnTotalLogSize: Total log size {0} exceeds max log size {1}",
                                         totalLogSizeMB, _props.LogPruningMaxTotalLogSize);

                    // PruneFiles resets FilePruner's counters and lists before pruning, so
                    // LogPruningResults reports only this prune.
                    _filePruner.PruneFiles(_topLogDir);
                    LogPruningResults();
                }

                // Wait for the trigger check interval before checking the total log size again
                Thread.Sleep(_props.LogPruningTriggerCheckInterval);
            }
        }

        /// <summary>
        /// Never returns. It prunes and logs on every pass whatever the total size, sleeping
        /// LogPruningInterval between passes.
        /// </summary>
        private void PruneTriggerBasedOnInterval()
        {
            if (LOGGER.IsEntryEnabled)
                LOGGER.Entry("PruneTriggerBasedOnInterval: TID={0}, Log dir='{1}'",
                                Thread.CurrentThread.ManagedThreadId, _topLogDir);

            // Prune files until the interval expires
            while (true)
            {
                _filePruner.PruneFiles(_topLogDir);
                LogPruningResults();
                Thread.Sleep(_props.LogPruningInterval);
            }
        }

        private void LogPruningResults()
        {
            // Truncates to whole KB; 1,500 bytes deleted reports as 1.
            long numKBDeleted = _filePruner.NumBytesLastDeleted / 1024;
            // Logged at info level whatever the trace settings. Its four arguments are the
            // directory, KB deleted, the file count and the directory count.
            LOGGER.Info(new MessageKey("DOTNET_CLIENT_PRUNING_RESULTS_CWOBJ6211"), new Object[] { _topLogDir, numKBDeleted, _filePruner.ListOfFilesLastDeleted.Count, _filePruner.ListOfDirsLastDeleted.Count });

            if (LOGGER.IsTraceEnabled)
            {
                System.Text.StringBuilder buf = new System.Text.StringBuilder();
                buf.Append("PruneResults: TID=").Append(Thread.CurrentThread.ManagedThreadId)
                    .Append(", Log dir='").Append(_topLogDir).Append("' : ");
                buf.Append(Environment.NewLine).Append("Pruned files: ").Append(_filePruner.LastPrunedFilesToString());
                buf.Append(Environment.NewLine).Append("Pruned diretories: ").Append(_filePruner.LastPrunedDirsToString());
                LOGGER.Trace("LogPruningResults: {0}", buf.ToString());
            }
        }
        #endregion

        #region private variables
        private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger("Client.LogFilePruner", "LogPrunerThread");
        /// <summary>
        /// Public so other code can name the same lock file that is joined to _topLogDir in the
        /// constructor.
        /// </summary>
        public const string PRUNE_LOCK_FILENAME = "LogFilePruneLock";
        private ClientProperties _props;
        private string _pruneLockFullLockFilename;
        private FilePruner _filePruner;
        private string _topLogDir;
        #endregion
    }
}
