namespace IBM.Ws.Caching.Xio
{

	using System;
	
    /// <summary>
    /// Declared without an access modifier, so this type is internal and only code in the same
    /// assembly can construct or catch it by name. Handlers that catch ObjectGridXIOException also
    /// receive it. Each constructor passes its arguments straight to the matching base constructor
    /// and adds no state of its own, so message, cause and the effect of the bool flag are all
    /// decided by ObjectGridXIOException.
    /// </summary>
    class DuplicateNameException:ObjectGridXIOException 
    {
        /// <summary>
        /// Default constructor. 
        /// </summary>
        public DuplicateNameException()
            : base()
        { }

        /// <summary>
        /// Convenience constructor that takes as a parameter a simple string. 
        /// </summary>
        /// <param name="message">A string that contains detailed information 
        /// about the exception. The caller of this constructor is required to 
        /// ensure that this string has been localized for the current system 
        /// culture.</param>
        /// <remarks>Developers should use this when they are wrapping 
        /// another lower level exception and would like to contain it in this 
        /// exception with a more meaningful message.</remarks>
        public DuplicateNameException(String message)
            : base(message)
        { }

        /// <summary>
        /// Convenience constructor that takes as a parameter a simple string and 
        /// inner exception.  
        /// </summary>
        /// <param name="message">A string that contains detailed information about 
        /// the exception. The caller of this constructor is required to ensure 
        /// that this string has been localized for the current system culture.</param>
        /// <param name="cause">A reference to the inner exception that is 
        /// the cause of this exception.</param>
        /// <remarks>This should be the constructor that developers most often 
        /// use while throwing this exception.</remarks>
	    public DuplicateNameException(String message, Exception cause) : base (message, cause) { }

		/// <summary>
		/// This constructor should be used when the developer would like to 
		/// simply contain a lower level exception and not provide a message.
		/// </summary>
		/// <param name="cause">A reference to the inner exception that is 
		/// the cause of this exception.</param>
		public DuplicateNameException(Exception cause) : base(cause) { }

        /// <summary>
        /// Use ths constructor to bypass the container exception 
        /// has been initialized code path while creating an instance of 
        /// this class.
        /// </summary>
        /// <param name="init">A value of type bool.</param>
		/// <remarks>Normal developers should never have to use this constructor.  If 
		/// they feel otherwise then most likely they are doing something wrong.</remarks>
		public DuplicateNameException(bool init) : base(init) { }
    }
}
