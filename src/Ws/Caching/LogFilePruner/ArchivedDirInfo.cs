/*
 * Keeps a copy of a directory's three timestamps and full path, read once when the object is
 * built. FilePruner builds it before it tries to delete the directory, so the deleted-directory
 * list and its report text can still show the name and age afterwards.
 */
using System;
using System.IO;

namespace IBM.Ws.Caching.LogFilePruner
{
    /// <summary>
    /// Later changes to the directory on disk are not reflected here, because the constructor is
    /// the only place the fields are set.
    /// </summary>
    internal class ArchivedDirInfo
    {
        public ArchivedDirInfo(DirectoryInfo dirInfoToArchive)
        {
            // A null argument throws NullReferenceException on this first property read.
            this._lastWriteTime = dirInfoToArchive.LastWriteTime;
            this._lastAccessTime = dirInfoToArchive.LastAccessTime;
            this._creationTime = dirInfoToArchive.CreationTime;
            this._fullName = dirInfoToArchive.FullName;
        }

        public DateTime LastWriteTime
        {
            get { return this._lastWriteTime; }
        }

        public DateTime LastAccessTime
        {
            get { return this._lastAccessTime; }
        }

        public DateTime CreationTime
        {
            get { return this._creationTime; }
        }

        public string FullName
        {
            get { return this._fullName; }
        }

        #region private variables
        /// <summary>
        /// These initializers run before the constructor body, which always overwrites them, so the
        /// default DateTime value is never seen through the getters.
        /// </summary>
        private DateTime _lastWriteTime = new DateTime();
        private DateTime _lastAccessTime = new DateTime();
        private DateTime _creationTime = new DateTime();
        private string _fullName;
        #endregion
    }
}
