using System;
   
namespace IBM.Ws.Caching
{
    /// <summary>
    /// A type of log element, identified by its code.
    /// </summary>
    internal class LogType : IComparable<LogType>
    {
        private String name;
        private int code;

        internal LogType(String name, int code)
        {
            this.name = name;
            this.code = code;
        }

        public int getCode()
        {
            return code;
        }

        /// <summary>
        /// Orders by code, so UNDO_NOT_NEEDED (-1) sorts before INSERT (0); the subtraction cannot
        /// overflow for these small codes.
        /// </summary>
        public int CompareTo(LogType other)
        {
            return code - other.code;
        }

        public override String ToString()
        {
            return "LogElement Type: " + name;
        }

        /// <summary>
        /// Maps a code back to its shared instance, so results can be compared by reference.
        /// </summary>
        public static LogType valueOf(int typeCode)
        {
            switch (typeCode) {
            case LogElementConstants.CODE_DELETE:
                return LogElementConstants.DELETE;

            case LogElementConstants.CODE_EVICT:
                return LogElementConstants.EVICT;

            case LogElementConstants.CODE_FETCH:
                return LogElementConstants.FETCH;

            case LogElementConstants.CODE_INSERT:
                return LogElementConstants.INSERT;

            case LogElementConstants.CODE_LOCK:
                return LogElementConstants.LOCK;

            case LogElementConstants.CODE_TOUCH:
                return LogElementConstants.TOUCH;

            case LogElementConstants.CODE_UNDO_NOT_NEEDED:
                return LogElementConstants.UNDO_NOT_NEEDED;

            case LogElementConstants.CODE_UPDATE:
                return LogElementConstants.UPDATE;

            case LogElementConstants.CODE_UPSERT:
                return LogElementConstants.UPSERT;

            // CODE_CLEAR (7) has no LogType and falls through to this error, as does the unused
            // code 6.
            default:
                throw new ArgumentException("Unknown type code: " + typeCode);
            }
        }

    }


    /// <summary>
    /// Log element types and their codes.
    /// </summary>
    class LogElementConstants
    {
        /// <summary>
        /// This is log type for insert.
        /// </summary>
        public static readonly LogType INSERT = new LogType("INSERT", CODE_INSERT);

        /// <summary>
        /// This is log type for update.
        /// </summary>
        public static readonly LogType UPDATE = new LogType("UPDATE", CODE_UPDATE);

        /// <summary>
        /// This is log type for delete.
        /// </summary>
        public static readonly LogType DELETE = new LogType("DELETE", CODE_DELETE);

        /// <summary>
        /// This is log type for evict.
        /// </summary>
        public static readonly LogType EVICT = new LogType("EVICT", CODE_EVICT);

        /// <summary>
        /// This is log type for fetch.
        /// </summary>
        public static readonly LogType FETCH = new LogType("FETCH", CODE_FETCH);

        /// <summary>
        /// This is log type for touch(updating version no).
        /// </summary>
        public static readonly LogType TOUCH = new LogType("TOUCH", CODE_TOUCH);

        /// <summary>
        /// This is log type for lock.
        /// </summary>
        public static readonly LogType LOCK = new LogType("LOCK", CODE_LOCK);

        /// <summary>
        /// This is log type for upsert.
        /// </summary>
        public static readonly LogType UPSERT = new LogType("UPSERT", CODE_UPSERT);

        /// <summary>
        /// No undo log is generated.
        /// </summary>
        public static readonly LogType UNDO_NOT_NEEDED = new LogType("UNDO_NOT_NEEDED", CODE_UNDO_NOT_NEEDED);

        /// <summary>
        /// The log code for insert type.
        /// </summary>
        public const int CODE_INSERT = 0;

        /// <summary>
        ///  The log code for update type.
        /// </summary>
        public const int CODE_UPDATE = 1;

        /// <summary>
        /// The log code for delete type.
        /// </summary>
        public const int CODE_DELETE = 2;

        /// <summary>
        /// The log code for evict type.
        /// </summary>
        public const int CODE_EVICT = 3;

        /// <summary>
        /// The log code for fetch type.
        /// </summary>
        public const int CODE_FETCH = 4;

        /// <summary>
        /// The log code for touch type.
        /// </summary>
        public const int CODE_TOUCH = 5;

        /// <summary>
        /// The log code for clear type.
        /// </summary>
        public const int CODE_CLEAR = 7;

        /// <summary>
        /// The log code for lock type.
        /// </summary>
        public const int CODE_LOCK = 8;

        /// <summary>
        /// The log code for upsert type
        /// </summary>
        public const int CODE_UPSERT = 9;

        /// <summary>
        /// No undo log is generated.
        /// </summary>
        public const int CODE_UNDO_NOT_NEEDED = -1;
    }
}
