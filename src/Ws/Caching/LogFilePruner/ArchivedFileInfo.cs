/*
 * Keeps a copy of a file's timestamps, full path and size, read once when the object is built.
 * FilePruner builds it before it tries to delete the file, so the byte total and the report text
 * stay available once the file is gone.
 */
using System;
using System.IO;

namespace IBM.Ws.Caching.LogFilePruner
{
    internal class ArchivedFileInfo
    {
        public ArchivedFileInfo(FileInfo fileInfoToArchive)
        {
            this._lastWriteTime = fileInfoToArchive.LastWriteTime;
            this._lastAccessTime = fileInfoToArchive.LastAccessTime;
            this._creationTime = fileInfoToArchive.CreationTime;
            this._fullName = fileInfoToArchive.FullName;
            // Length is read eagerly because FileInfo.Length throws FileNotFoundException once the
            // file no longer exists. It is the only value here that FilePruner sums, into
            // NumBytesLastDeleted.
            this._length = fileInfoToArchive.Length;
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

        public long Length
        {
            get { return this._length; }
        }

        #region private variables
        private DateTime _lastWriteTime = new DateTime();
        private DateTime _lastAccessTime = new DateTime();
        private DateTime _creationTime = new DateTime();
        private string _fullName;
        private long _length;
        #endregion
    }
}
