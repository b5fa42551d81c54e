using System;

namespace IBM.Ws.Caching.Xio
{
    using System.Net.Sockets;

    /// <summary>
    /// Summary description for LoaderConstants.
    /// </summary>
    internal class LoaderConstants
    {
        // KEY_NOT_FOUND means there is no loader configured, or the loader could not find a value for this key
        public static readonly SpecialValue KEY_NOT_FOUND = new SpecialValue(0);
    }

    /// <summary>
    /// Equality and hash depend only on the type byte, so any SpecialValue(0) equals KEY_NOT_FOUND.
    /// </summary>
    internal class SpecialValue
    {
        private byte ivValueType;

        internal SpecialValue(byte valueType)
        {
            this.ivValueType = valueType;
        }

        public override int GetHashCode()
        {
            return ivValueType;
        }

        public override bool Equals(Object o)
        {
            if (o == this) return true;

            if (o == null || !(o is SpecialValue)) return false;

            SpecialValue sp = (SpecialValue)o;

            return (sp.ivValueType == ivValueType);
        }

        public override String ToString()
        {
            // Only type 0 has a name; every other type byte prints as a plain "SpecialValue".
            switch (ivValueType)
            {
                case 0: return "SpecialValue:KEY_NOT_FOUND";
                default: return "SpecialValue";
            }
        }
    }
}
