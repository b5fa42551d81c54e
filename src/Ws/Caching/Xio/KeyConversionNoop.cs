/*
 * Key conversion that returns every key unchanged; the private constructor leaves one shared
 * instance, and clear holds no state.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    class KeyConversionNoop : KeyConversion
    {
        private KeyConversionNoop() { }

        public static readonly KeyConversionNoop instance = new KeyConversionNoop();

        public Object getInternalKey( DataObjectContext ctx, Object keyIn ) { 
            return keyIn;
        }

        public void clear() { }
    }
}
