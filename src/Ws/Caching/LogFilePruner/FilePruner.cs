using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.LogFilePruner
{
    /// <summary>
    /// Deletes matching log files older than the age filter and removes empty matching directories.
    /// It also records what the last run deleted.
    /// </summary>
    internal class FilePruner
    {
        public IList<ArchivedFileInfo> ListOfFilesLastDeleted { get { return _listOfFilesLastDeleted; } }
        public IList<ArchivedDirInfo> ListOfDirsLastDeleted { get { return _listOfDirsLastDeleted; } }
        public long NumBytesLastDeleted { get { return _numFileBytesLastDeleted; } }

        #region Public Methods
        public FilePruner()
        {
            // Defaults for the parameterless constructor. The three-argument constructor replaces
            // these sets with the ones passed in.
            _dirPatterns.Add("*_*_*_*");
            _dirPatterns.Add("*_*_*");

            _filePatterns.Add("SystemOut.log");
            _filePatterns.Add("SystemOut_?????.log");
            _filePatterns.Add("SystemErr.log");
            _filePatterns.Add("SystemErr_?????.log");
            _filePatterns.Add("SystemFirstFailure.log");
            _filePatterns.Add("SystemFirstFailure_?????.log");
            _filePatterns.Add("SystemTrc.log");
            _filePatterns.Add("SystemTrc_?????.log");


            //Do not prune any files or directores less than 60 days old
            _ageFilter = new PruningAgeFilter(0, 0, 60, 0);
        }

        /// <summary>
        /// Chaining to this() builds the default sets first, and then they are discarded.
        /// </summary>
        public FilePruner(HashSet<string> FilePatterns, HashSet<string> DirPatterns, PruningAgeFilter AgeFilter) : this()
        {
            this._filePatterns = FilePatterns;
            this._dirPatterns = DirPatterns;
            this._ageFilter = AgeFilter;
        }

        /// <summary>
        /// Subdirectories are found with AllDirectories, so each one is sized once without
        /// recursing into it again.
        /// </summary>
        public long GetTotalLogFileSize(String directoryPath)
        {
            long totalSize = 0;

            try
            {
                // Recursively find all files under 'build specified hostname'/'server name'
                HashSet<String> subDirPaths = GetMatchingSubDirNames(directoryPath);

                // Size the matching files in each subdirectory found above
                foreach (String subDirPath in subDirPaths)
                    foreach (String subFileName in GetMatchingFileNames(subDirPath))
                        totalSize += new FileInfo(subFileName).Length;

                // Add up the file size in the current directory if any of the file names match 
                // our list
                {
                    HashSet<String> fileNames = GetMatchingFileNames(directoryPath);

                    foreach (String fileName in fileNames)
                    {
                        FileInfo fileInfo = new FileInfo(fileName);
                        totalSize += fileInfo.Length;

                    }
                }
            }
            catch (Exception e)
            {
                if (LOGGER.IsFFDCEnabled)
                    LOGGER.FirstFail("getTotalLogDirSize: Exception while calculating total log size. " + e);
                throw;
            }

            return totalSize;
        }

        public long GetTotalLogFileSizeInMB(String directoryPath)
        {
            // Whole megabytes, rounded down. For example, 3,500,000 bytes gives 3.
            long totalSizeMB = GetTotalLogFileSize(directoryPath) / (1024 * 1024);
            return totalSizeMB;
        }

        public void PruneFiles(String directoryPath, bool dontDeleteFile)
        {
            // The cutoff is computed once per run, so every directory is judged against the same
            // time.
            DateTime pruneDateFilter = _ageFilter.GetPruningDateFilter();

            // The counters and lists describe only the most recent run and are reset at the start
            // of each one.
            _numFilesLastPruned = 0;
            _numDirsLastPruned = 0;
            _numFileBytesLastDeleted = 0;
            _listOfFilesLastDeleted.Clear();
            _listOfDirsLastDeleted.Clear();

            // When dontDeleteFile is true, this is a dry run: nothing is deleted, but results are
            // recorded as if it had been.
            PruneFilesInDir(directoryPath, dontDeleteFile, pruneDateFilter);
        }

        public void PruneFiles(String directoryPath)
        {
            PruneFiles(directoryPath, false);
        }
        #endregion

        #region Private Methods
        private void PruneFilesInDir(String directoryPath, bool dontDeleteFiles, DateTime pruneDateFilter)
        {
            if (LOGGER.IsEntryEnabled)
                LOGGER.Entry("PruneFilesInDir: '{0}', dontDelete={1}, dateFilter={2}",
                                directoryPath, dontDeleteFiles, pruneDateFilter);

            if (directoryPath != null)
            {
                try
                {
                    // Check any candidate server name directories and delete them if they are
                    // empty
                    HashSet<String> subDirs = GetMatchingSubDirNames(directoryPath);
                    foreach (String subDirPath in subDirs)
                    {
                        // A nested directory may already have been removed by an earlier pass
                        if (!Directory.Exists(subDirPath))
                            continue;

                        // Assume this subdirectory can be deleted
                        bool subDirDeletedSuccessfully = true;

                        DirectoryInfo subDirInfo = new DirectoryInfo(subDirPath);
                        ArchivedDirInfo archDirInfo = new ArchivedDirInfo(subDirInfo);

                        // Prune files in the subdirectory first; this will prune any files that need to be pruned
                        // and delete any empty subdirectories.
                        int numFilesLastPrunedBefore = _numFilesLastPruned;
                        // Children are pruned before the emptiness check, so a directory emptied
                        // by this call can be removed in the same pass.
                        PruneFilesInDir(subDirPath, dontDeleteFiles, pruneDateFilter);
                        int numFilesLastPrunedAfter = _numFilesLastPruned;

                        // Determine if this directory is a candidate for deletion after pruning any files within it.
                        int numOfSubDirs = subDirInfo.GetDirectories().Length;
                        int numOfFiles = subDirInfo.GetFiles().Length;
                        // Any remaining entry, including a file matching no pattern, keeps the
                        // directory.
                        if ((numOfSubDirs == 0) && (numOfFiles == 0))
                        {
                            if (!dontDeleteFiles)
                            {
                                try
                                {
                                    subDirInfo.Delete();
                                }
                                catch (Exception e)
                                {
                                    subDirDeletedSuccessfully = false;

                                    if (LOGGER.IsFFDCEnabled)
                                        LOGGER.FirstFail("PruneFilesInDir: Unable to delete dir {0}.  Exception {1}",
                                                            archDirInfo.FullName, e);
                                }
                            }

                            // Success; the directory was empty and deleted
                            if (subDirDeletedSuccessfully)
                            {
                                _listOfDirsLastDeleted.Add(archDirInfo);
                                ++_numDirsLastPruned;

                                if (LOGGER.IsTraceEnabled)
                                    LOGGER.Trace("PruneFilesInDir: Deleted empty directory '{0}'", archDirInfo.FullName);
                            }
                        }
                        else
                        {
                            if (numFilesLastPrunedBefore != numFilesLastPrunedAfter)
                            {
                                if (LOGGER.IsTraceEnabled)
                                    LOGGER.Trace("PruneFilesInDir: Directory '{0}' NOT deleted due to foreign files being present", archDirInfo.FullName);
                            }
                        }
                    }
                    // Determine if any of the files in the current selected directory are younger than the
                    // pruning age filter
                    bool atLeastOneFileOlder = false;
                    {
                        // The test is all-or-nothing per directory: one matching file written
                        // after the cutoff keeps every matching file in that directory.
                        HashSet<String> fileNames = GetMatchingFileNames(directoryPath);
                        foreach (String fileName in fileNames)
                        {
                            FileInfo fileInfo = new FileInfo(fileName);
                            // The flag actually means at least one file is younger than the
                            // cutoff, despite its name.
                            if (pruneDateFilter < fileInfo.LastWriteTime)
                            {
                                atLeastOneFileOlder = true;
                                if (LOGGER.IsTraceEnabled)
                                    LOGGER.Trace("PruneFilesInDir: All files in {0} are retained due to {1} being younger ({2}) than the pruning date filter ({3})",
                                        new Object[] { directoryPath, fileName, fileInfo.LastWriteTime, pruneDateFilter });

                                break;
                            }
                        }

                        // If none of the matching files are younger than the pruning age filter, then
                        // delete all of them.
                        if (!atLeastOneFileOlder)
                        {
                            foreach (String fileName in fileNames)
                            {
                                bool fileDeletedSuccessfully = true;
                                FileInfo fileInfo = new FileInfo(fileName);
                                ArchivedFileInfo archFileInfo = new ArchivedFileInfo(fileInfo);

                                if (!dontDeleteFiles)
                                {
                                    try
                                    {
                                        fileInfo.Delete();
                                    }
                                    catch (Exception e)
                                    {
                                        fileDeletedSuccessfully = false;
                                        if (LOGGER.IsFFDCEnabled)
                                            LOGGER.FirstFail("PruneFilesInDir: Unable to delete file {0}.  Exception {1}",
                                                                archFileInfo.FullName, e);
                                    }
                                }

                                // A file that failed to delete is left out of the results, so the
                                // reported counts cover only successful deletions.
                                if (fileDeletedSuccessfully)
                                {
                                    _listOfFilesLastDeleted.Add(archFileInfo);
                                    _numFileBytesLastDeleted += archFileInfo.Length;
                                    ++_numFilesLastPruned;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (LOGGER.IsFFDCEnabled)
                        LOGGER.FirstFail("PruneFilesInDir: Exception while pruning log fileNames. " + e);
                    throw;
                }
            }
            else
            {
                if (LOGGER.IsFFDCEnabled)
                    LOGGER.FirstFail("PruneFilesInDir: null log directory provided; no log file pruning attempted");
            }

            if (LOGGER.IsExitEnabled)
                LOGGER.Exit("PruneFilesInDir:");
        }

        private HashSet<String> GetMatchingSubDirNames(String dirPath)
        {
            HashSet<String> matchingSubDirNames = new HashSet<string>();

            // For every subdir name pattern search look for sub-dirs that match the filter
            foreach (String dirPattern in _dirPatterns)
            {
                // The search is recursive. Combined with the recursion in PruneFilesInDir, deeper
                // matches are visited from several ancestors, and a directory deleted earlier
                // is skipped by the caller.
                String[] subDirNames = Directory.GetDirectories(dirPath, dirPattern, SearchOption.AllDirectories);
                foreach (String subDirName in subDirNames)
                {
                    matchingSubDirNames.Add(subDirName);
                }
            }

            return matchingSubDirNames;
        }

        private HashSet<String> GetMatchingFileNames(String dirPath)
        {
            HashSet<String> matchingFileNames = new HashSet<string>();

            // For every file name pattern search, look for files that match the filter
            foreach (String filenamePattern in _filePatterns)
            {
                // TopDirectoryOnly, because subdirectories are handled by the caller's recursion.
                String[] newFileNames = Directory.GetFiles(dirPath, filenamePattern, SearchOption.TopDirectoryOnly);
                foreach (String newFileName in newFileNames)
                {
                    // Add the new file name; if it is a duplicate, keep going (for multiple patterns
                    // that may match the same file name)
                    if (!matchingFileNames.Add(newFileName))
                    {
                        if (LOGGER.IsDebugEnabled)
                            LOGGER.Debug("GetMatchingFileNames: Duplicate file name '{0}' matching pattern '{1}' NOT added to file name set.",
                                          newFileName, filenamePattern);
                    }
                    else
                    {
                        if (LOGGER.IsTraceEnabled)
                            LOGGER.Trace("GetMatchingFileNames: File name '{0}' matching pattern '{1}' added to file name set.",
                                          newFileName, filenamePattern);
                    }
                }
            }

            return matchingFileNames;
        }

        public String LastPrunedFilesToString()
        {
            StringBuilder buf = new StringBuilder();
            foreach (ArchivedFileInfo fileInfo in _listOfFilesLastDeleted)
            {
                TimeSpan age = DateTime.Now - fileInfo.LastWriteTime;
                buf.Append(fileInfo.FullName).Append(AgeToDaysAndHoursString(age)).Append(Environment.NewLine);
            }
            return buf.ToString();
        }

        public String LastPrunedDirsToString()
        {
            StringBuilder buf = new StringBuilder();
            foreach (ArchivedDirInfo dirInfo in _listOfDirsLastDeleted)
            {
                TimeSpan age = DateTime.Now - dirInfo.LastWriteTime;
                buf.Append(dirInfo.FullName).Append(AgeToDaysAndHoursString(age)).Append(Environment.NewLine);
            }
            return buf.ToString();
        }

        private String AgeToDaysAndHoursString(TimeSpan age)
        {
            StringBuilder buf = new StringBuilder();
            buf.Append("[age: ");
            // The days are truncated whole days and the hours are the remainder. For example, 61.5
            // days shows as "61 days, 12 hours".
            buf.Append((long)age.TotalDays + " days, ").Append(age.Hours + " hours");
            buf.Append("]");

            return buf.ToString();
        }
        #endregion

        #region private variables
        private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger("Client.LogFilePruner", "FilePruner");
        // Below patterns are relative to the log directory for the specified log instance. The log instance 
        // is specified in the bralato client properties file.
        // Example user log directory structure for log instance 'juser1'
        //     juser1/hostname/optional server name/
        // Example default server log directory structure under log instance 'juser2'
        //     juser2/hostname/wxscnt_10_0_0_118_1363381347578/
        private HashSet<String> _dirPatterns = new HashSet<string>();
        // These patterns are relative to the hostname/servername directory and represent the fact that this
        // utility can take out non-standard log files (as specified) but only in an environment where a
        // bralato client lives as it is based on that product's log infrastructure)
        private HashSet<String> _filePatterns = new HashSet<string>();
        private PruningAgeFilter _ageFilter;
        private List<ArchivedFileInfo> _listOfFilesLastDeleted = new List<ArchivedFileInfo>();
        private List<ArchivedDirInfo> _listOfDirsLastDeleted = new List<ArchivedDirInfo>();

        private int _numFilesLastPruned;
        private int _numDirsLastPruned;
        private long _numFileBytesLastDeleted;
        #endregion
    }
}
