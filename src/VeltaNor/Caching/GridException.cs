/*
 * Base exception for grid errors; the cause-only constructor passes a null message, so Exception
 * supplies its default text and keeps cause as InnerException.
 */
using System;

namespace IBM.VeltaNor.Caching
{
    public class GridException : Exception
    {
        public GridException()
        {
        }

        public GridException(string message) : base(message)
        {
        }

        public GridException(Exception cause) : base(null, cause)
        {
        }

        public GridException(string message, Exception cause) : base(message, cause)
        {
        }
    }
}
