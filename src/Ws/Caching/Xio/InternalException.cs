using System;

namespace IBM.Ws.Caching.Xio
{

    /// This InternalException class is only for the builtin XDF serializers
    internal class InternalException : ObjectGridXIOException
    {
        public InternalException(String message)
            : base(message)
        {
        }

        public InternalException(Exception pe)
            : base(pe)
        {
        }


        /// <summary>
        /// Passes a fixed placeholder message; initi goes unchanged to the base constructor.
        /// </summary>
        public InternalException(bool initi)
            : base("Exception Message", initi)
        {
        }
    }
}
