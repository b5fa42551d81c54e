using System;
using System.Linq;
using IBM.Ws.Caching.Xio.Plugins.Io;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Xio;

namespace IBM.Ws.Caching.Xio
{
    ///<summary>
    /// This enumeration values are directly transmitted over the wire. The unique id is prefixed with I. Each interface that has
    /// methods memberMethods using this type will have the setter and getter methods named PrefixValueType to differentiate
    /// with other product enumerations. 
    ///</summary> 
    /// 
    internal class TTLType
    {
        private const long serialVersionUID = -2115196396369253602L;

        private byte ivUniqueId;

        ///<summary>
        /// This type is only allowed in updates. Only an I_UPDATE_DATA command can have a request field with this value.
        /// This value means no changes to the ttl at all. I_DO_NOT_CARE can't be used for any commands other than
        /// I_UPDATE_DATA. If TTLType is none for the request or the response, then there is no change to the ttl.
        ///</summary>

        public static readonly TTLType NONE = new TTLType((byte)0);

        ///<summary>
        /// If TTLType is creation time, then the ttl of the entry is set relative to the creation time of the entry. CREATION_TIME
        /// is only an option for update commands (Not applicable in .Net)
        ///</summary>

        public static readonly TTLType CREATION_TIME = new TTLType((byte)1);

        ///<summary>
        /// If TTLType is last access time, then the ttl of the entry is set relative to the last access time of the entry. LAST_ACCESS_TIME is only an option for update commands (Not applicable in .Net)
        ///</summary>
        public static readonly TTLType LAST_ACCESS_TIME = new TTLType((byte)2);

        ///<summary>
        /// If TTLType is last update time, then the ttl of the entry is set relative to the last update time of the entry. LAST_UPDATE_TIME is only an option for update commands.
        ///</summary>
        public static readonly TTLType LAST_UPDATE_TIME = new TTLType((byte)3);

        /// <summary>
        /// Private constructor for this enumerated class
        /// </summary>
        /// <param name="uniqueId"></param>
        private TTLType(byte uniqueId)
        {
            ivUniqueId = uniqueId;
        }

        /// <summary>
        /// Not a initializer. This method should not be called from this implementation.
        /// </summary>
        private TTLType()
            : this(0)
        {

        }

        /// <summary>
        /// Named valueOf for .Net Clients
        /// validating the byte value of the TTLType enumeration; at the time of retrieval returning appropriate TTLType. 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static TTLType valueOf(Byte id)
        {
            switch (id) {
                case 0:
                    return TTLType.NONE;
                case 1:
                    return TTLType.CREATION_TIME;
                case 2:
                    return TTLType.LAST_ACCESS_TIME;
                case 3:
                    return TTLType.LAST_UPDATE_TIME;
                default:
                    return null;
            }
        }
        


        /// <summary>
        /// gets the Byte value of the i.e. Enumeration type
        /// </summary>
        /// <returns></returns>
        public byte getId()
        {
            return this.ivUniqueId;
        }

        /// <summary>
        /// Replaces the serialized object which is de-serialized from the stream with a canonical instance
        /// There can't be any other instances of the TTLType enumeration.
        /// </summary>
        private Object readResolve()
        {
            switch (ivUniqueId)
            {
                case 0:
                    return NONE;
                case 1:
                    return CREATION_TIME;
                case 2:
                    return LAST_ACCESS_TIME;
                case 3:
                    return LAST_UPDATE_TIME;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Method implementation to convert the TTLType into string value for .Net Clients.
        /// </summary>
        public override String ToString()
        {
            // Ids outside 0 to 3 print as UNKNOWN rather than throwing.
            switch (ivUniqueId) {
                case 0:
                    return "NONE TTLType";
                case 1:
                    return "CREATION_TIME TTLType";
                case 2:
                    return "LAST_ACCESS_TIME TTLType";
                case 3:
                    return "LAST_UPDATE_TIME TTLType";
                default:
                    return "UNKNOWN TTLType";
            }
        }
    }
}
