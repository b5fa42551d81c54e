using System;

namespace IBM.Ws.Caching.Logging
{
    /// <summary>
    ///  A MessageKey is a wrapper for message keys
    /// that are taken from the MS resource bundle for
    /// log message internationalization.  
    /// </summary>
    class MessageKey
    {
        /// <summary>
        /// Plain holder for a resource bundle key; the key can be replaced after construction
        /// through MsgKey.
        /// </summary>
        private String msgKey;

        /// <summary>
        /// Private so a key cannot be built without a value.
        /// </summary>
        private MessageKey(){}
    
        internal MessageKey(String newMsgKey)
        {
            this.msgKey = newMsgKey;
        }


        /// <summary>
        /// Get the String value corresponding to this
        /// commong log's message field.
        /// </summary>
        internal String MsgKey
        {

            get
            {
    
                return msgKey;
 
            }
        
            set
            {
                msgKey = value;
            }

        }


    }
}
