/*
 * Holds the key and value class names, which are fixed at construction, plus three optional
 * strings that stay null until their setters run. clone copies all five fields into a new
 * instance.
 */
namespace IBM.Ws.Caching.Client
{
    /// <summary>
    /// Client side class for MapTypeSchema
    /// </summary>
    internal class MapTypeSchema
    {
        private const long serialVersionUID = 8754944750694401671L;

        private string _keyClass;
        private string _valueClass;
        private string _addressableKeyName;
        private string _partitionAttributes;
        private string _accessType;

        /// <summary>
        /// The addressable key name, partition attributes and access type are not set here, so they
        /// start null.
        /// </summary>
        public MapTypeSchema(string keyClass, string valueClass)
        {
            _keyClass = keyClass;
            _valueClass = valueClass;
        }

        public string getAddressableKeyName()
        {
            return _addressableKeyName;
        }

        public void setAddressableKeyName(string addressableKeyName)
        {
            _addressableKeyName = addressableKeyName;
        }

        public string getPartitionAttributes()
        {
            return _partitionAttributes;
        }

        public void setPartitionAttributes(string partitionAttributes)
        {

            _partitionAttributes = partitionAttributes;
        }

        public string getAccessType()
        {
            return _accessType; 
        }

        public void setAccessType(string accessType)
        {
            _accessType = accessType;
        }

        public string getKeyClass()
        {
            return _keyClass;
        }

        public string getValueClass()
        {
            return _valueClass;
        }

        /// <summary>
        /// Strings are immutable, so setters called on the copy leave the original unchanged.
        /// </summary>
        public MapTypeSchema clone()
        {
            MapTypeSchema newmapTypeSchema = new MapTypeSchema(_keyClass, _valueClass);
            newmapTypeSchema._accessType = _accessType;
            newmapTypeSchema._addressableKeyName = _addressableKeyName;
            newmapTypeSchema._partitionAttributes = _partitionAttributes;
            return newmapTypeSchema;
        }
    }
}
