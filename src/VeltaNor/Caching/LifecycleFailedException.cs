/*
 * Grid exception with only message and message-plus-cause constructors; neither a parameterless
 * nor a cause-only form is offered.
 */
using System;

namespace IBM.VeltaNor.Caching
{
	/// <summary>
	/// Thrown if initialization fails.
	/// </summary>
	public class LifecycleFailedException : GridException
	{
        public LifecycleFailedException(string message) : base(message)
		{
		}

        public LifecycleFailedException(string message, Exception cause) : base(message, cause)
        {
        }
	}
}
