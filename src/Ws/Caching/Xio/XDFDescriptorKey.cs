using System;

using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Logging;
using Messages = IBM.Ws.Caching.Logging.Messages;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>A key for identifying a type</summary>
    /// <remarks>
    /// <para>The type is identified by a number mapped to a domain. The 
    /// domain hash is used to differentiate domains.  For the pre-defined 
    /// built-in types and all collection types the domain hash should be 
    /// set to null. If the domain hash is defined then it is used in the 
    /// <c>Equals()</c> method.</para>
    /// <para>This class is used around the XDF framework but used in two
    /// other ways:
    /// <ol>
    /// <li>
    ///     When the XDF framework is running embedded then this class is 
    ///     identical to the XDFTypeMapKey used to identify the built-in
    ///     fields and old format dynamic fields.
    /// </li>
    /// <li>
    ///     When XDF is running dynamic maps are loaded and used to 
    ///     dynamically inject XDF builders, descriptors, and serializers. 
    ///     This class is used as a key.
    /// </li>
    /// </ol>
    /// </para>
    /// </remarks>
    internal sealed class XDFDescriptorKey
    {

        private int typeId;
        private int? domainHashCode;

        /// <summary>Construct an instance of the class</summary>
        public XDFDescriptorKey(int typeId, int? domainHashCode)
        {
            this.typeId = typeId;
            this.domainHashCode = domainHashCode;

            // User-defined typeIds must have a domainHashCode
            if (typeId >= 70 && !domainHashCode.HasValue)
            {
                throw new XDFError("Type id created wrong - domainHashCode is null" + typeId);
            }
        }

        /// <summary>Print the object to a string</summary>
        /// <returns>string Text that represents the object</returns>
        public override String ToString()
        {
            return "typeId=" + typeId + getDomainHashLabel(domainHashCode);
        }

        /// <summary>Get the typeId</summary>
        public int getTypeId()
        {
            return typeId;
        }

        /// <summary>Get the domainHashCode</summary>
        public int? getDomainHashCode()
        {
            return domainHashCode;
        }

        /// <summary>Update the typeId</summary>
        public void updateTypeId(int newTypeId)
        {
            typeId = newTypeId;
        }

        /// <summary>Update the typeId and domain hash code.</summary>
        /// <param name="classKey"> </param>
        public void update(XDFDescriptorKey classKey)
        {
            typeId = classKey.typeId;
            domainHashCode = classKey.domainHashCode;
        }

        /// <summary>Test if two keys are equal</summary>
        public override bool Equals(Object o)
        {
            if (o is XDFDescriptorKey)
            {
                XDFDescriptorKey xdfTmKey = (XDFDescriptorKey)o;

                if (typeId == xdfTmKey.typeId)
                {
                    if ((domainHashCode == null && xdfTmKey.domainHashCode == null) || (domainHashCode != null && domainHashCode.Equals(xdfTmKey.domainHashCode)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary> Test if the key instance has the values passed into the equals</summary>
        /// <param name="typeID"> An int of type id </param>
        /// <param name="domainHash"> An Nullable Integer of domain Hash </param>
        /// <returns> boolean true if the classkey  data is same as the input instance </returns>
        public bool Equals(int typeID, int? domainHash)
        {
            if (typeId == typeID)
            {
                if ((domainHash == null && domainHashCode == null) || (domainHashCode != null && domainHashCode.Equals(domainHash)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Compute a hashcode</summary>
        public override int GetHashCode()
        {
            return unchecked(typeId * 31 + (domainHashCode.HasValue ? domainHashCode.Value : 0));
        }

        /// <summary>Render the domain hash in a friendly way</summary>
        public static String getDomainHashLabel(int? domainHashCode)
        {
            String domHashCodStr = ", BuiltIn";

            if (domainHashCode != null)
            {
                domHashCodStr = ", Extended";

                int domainHash = (int)domainHashCode;
                if (domainHash != 0)
                {
                    domHashCodStr = " ;Domain Hash=" + domainHash;
                }
            }

            return domHashCodStr;
        }
    }

}
