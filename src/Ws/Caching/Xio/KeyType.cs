namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    ///  Specifies the key type being used by an application.
    /// </summary>
    internal class KeyType
    {
        private const int INative = 0;

        private const int IBytes = 1;

        /// <summary>
        /// Specfies that the type of key is an object.
        /// </summary>
        public static readonly KeyType NATIVE = new KeyType(INative);
		
        /// <summary>
        /// Specfies that the type of key is a byte[].
        /// </summary>
        public static readonly KeyType BYTES = new KeyType(IBytes);

        private int _type;

        /// <summary>
        /// The constructor is private, so NATIVE and BYTES are the only instances; callers can
        /// compare by reference or use isBytes.
        /// </summary>
        private KeyType(int type)
        {
            this._type = type;
        }
		
		/// <summary>
        /// Returns boolean indicating whether the this key is of type byte[].
        /// </summary>
		public bool isBytes()
        {
            // Any value other than IBytes, including INative, counts as an object key.
            return _type == IBytes;
        }
    }
}
