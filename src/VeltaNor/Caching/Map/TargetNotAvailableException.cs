using System;

namespace IBM.VeltaNor.Caching.Map
{
	/// <summary>
	/// Represents exceptions thrown  when one of the target shards cannot be reached.
	/// </summary>
	public class TargetNotAvailableException : GridException
	{
		/// <summary>
		/// There is no parameterless or cause-only constructor, so a message is always required.
		/// </summary>
		public TargetNotAvailableException(string message) : base(message)
		{
		}

		public TargetNotAvailableException(string message, Exception cause) : base(message, cause)
		{
		}
	}
}
