/*
 * Defines an abstract root for transport failures, derived from ObjectGridXIOException, with
 * nested concrete subclasses that each name one failure category. Every instance carries an
 * integer minor code, default 0, and a completion flag that reads as false until set. The nested
 * classes add no state or behaviour. They only forward constructor arguments through this root to
 * ObjectGridXIOException, so handlers tell categories apart by the caught type. CommFailure,
 * BadOperation, NoResponse and ObjectNotExist also accept an inner Exception. BadParam, Internal,
 * Marshal, NoPermission, ObjectAdapter and Transient accept only a message or the flag.
 */
using System;

namespace IBM.Ws.Caching.Xio
{

	/// <summary>
	/// Top level base class for all XIO Transport Exception.
	/// 
	/// In this version we create a new class system to match C# conventions.
	/// However, initially we also support the old CORBA based exceptions by
	/// creating child classes that match what the old CORBA exceptions had.
	/// 
	/// The old Transport Exceptions are in nested child classes
	///  of this class, for example:
	///  TransportException.CommFailure,
	///  TransportException.Internal,
	///  TransportException.Marshal,
	///  TransportException.ObjectNotExist.
	///  
	/// For more detailed information regarding these exceptions and their
	///  sub-conditions, please refer to the OMG CORBA spec section 3.17.1
	///  for EXCEPTON SYSTEMEXCEPTION at
	///  http://www.omg.org/technology/documents/corba_spec_catalog.htm
	///  
	/// 
	/// </summary>
    internal abstract class TransportException : ObjectGridXIOException
    {
    	/// <summary>
    	/// Nullable so "never set" is distinct from false internally. No member exposes that
    	/// difference, and once set it cannot return to null.
    	/// </summary>
    	private bool? completed;
    	/// <summary>
    	/// Free-form detail code within a category. setMinorCode overwrites it with no range check.
    	/// </summary>
    	private int minor = 0;
    	
    	/// <summary>
    	/// Forwards false to the base bool constructor, the same as calling
    	/// TransportException(false). Each nested parameterless constructor does the same.
    	/// </summary>
    	public TransportException() : base(false)
    	{
    	}
    	
    	public TransportException(string message) : base(message)
    	{
    	}
    	
    	public TransportException(Exception pe) : base(pe)
    	{
    	}
    	
    	public TransportException(string message, Exception pe) : base(message, pe)
    	{
    	}
    	
    	public TransportException(bool init) : base(init)
    	{
    	}
    	
		public int getMinorCode()
		{
		    return minor;
		}
		
        public void setMinorCode(int code)
        {
            this.minor = code;
        }
        
        
        /// <summary>
        /// Null collapses to false. Never set gives false, setCompleted(true) gives true, and
        /// setCompleted(false) gives false.
        /// </summary>
        public bool isCompleted()
        {
            return completed.HasValue && completed.GetValueOrDefault();
        }
    	
    	public void setCompleted(bool val)
    	{
    		completed = val;
    	}
    	
    	
        /// <summary>
        /// Has the full constructor set, including inner-exception wrapping.
        /// </summary>
        public class CommFailure : TransportException
        {
            public CommFailure() : base(false)
        	{
        	}
        	
        	public CommFailure(Exception pe) : base(pe)
        	{
        	}
        	
        	public CommFailure(string message, Exception pe) : base(message, pe)
        	{
        	}
        	
        	public CommFailure(string message) : base(message)
        	{
        	}
        	
        	public CommFailure(bool init) : base(init)
        	{
			}
        }
        
        
        /// <summary>
        /// Same constructor set as CommFailure.
        /// </summary>
        public class BadOperation : TransportException
        {
            public BadOperation() : base(false)
        	{
        	}
        	
        	public BadOperation(Exception pe) : base(pe)
        	{
        	}
        	
        	public BadOperation(string message, Exception pe) : base(message, pe)
        	{
        	}
        	
        	public BadOperation(string message) : base(message)
        	{
        	}
        	
        	public BadOperation(bool init) : base(init)
        	{
			}
        }
        
        
        /// <summary>
        /// Has no Exception-taking constructor, so a cause cannot be attached through construction.
        /// </summary>
        public class BadParam : TransportException
        {
            public BadParam() : base(false)
        	{
        	}
        	
        	public BadParam(string message) : base(message)
        	{
        	}
        	
        	public BadParam(bool init) : base(init)
        	{
			}
        }
        
        
        /// <summary>
        /// Takes only a message or the flag.
        /// </summary>
        public class Internal : TransportException
        {
            public Internal() : base(false)
        	{
        	}
        	
        	public Internal(string message) : base(message)
        	{
        	}
        	
        	public Internal(bool init) : base(init)
        	{
			}
        }
        
        
        /// <summary>
        /// Takes only a message or the flag.
        /// </summary>
        public class Marshal : TransportException
        {
            public Marshal() : base(false)
        	{
        	}
        	
        	public Marshal(string message) : base(message)
        	{
        	}
        	
        	public Marshal(bool init) : base(init)
        	{
			}
        }
        
        
        /// <summary>
        /// Takes only a message or the flag.
        /// </summary>
        public class NoPermission : TransportException
        {
            public NoPermission() : base(false)
        	{
        	}
        	
        	public NoPermission(string message) : base(message)
        	{
        	}
        	
        	public NoPermission(bool init) : base(init)
        	{
			}
        }
        
        
        /// <summary>
        /// Has the full constructor set, including inner-exception wrapping.
        /// </summary>
        public class NoResponse : TransportException
        {
            public NoResponse() : base(false)
        	{
        	}
        	
        	public NoResponse(Exception pe) : base(pe)
        	{
        	}
        	
        	public NoResponse(string message, Exception pe) : base(message, pe)
        	{
        	}
        	
        	public NoResponse(string message) : base(message)
        	{
        	}
        	
        	public NoResponse(bool init) : base(init)
        	{
			}
        }
        
        
        /// <summary>
        /// Takes only a message or the flag.
        /// </summary>
        public class ObjectAdapter : TransportException
        {
            public ObjectAdapter() : base(false)
        	{
        	}
        	
        	public ObjectAdapter(string message) : base(message)
        	{
        	}
        	
        	public ObjectAdapter(bool init) : base(init)
        	{
			}
        }
        
        
        /// <summary>
        /// Not sealed; InvalidXIORefException derives from it through the message and flag
        /// constructors.
        /// </summary>
        public class ObjectNotExist : TransportException
        {
            public ObjectNotExist() : base(false)
        	{
        	}
        	
        	public ObjectNotExist(Exception pe) : base(pe)
        	{
        	}
        	
        	public ObjectNotExist(string message, Exception pe) : base(message, pe)
        	{
        	}
        	
        	public ObjectNotExist(string message) : base(message)
        	{
        	}
        	
        	public ObjectNotExist(bool init) : base(init)
        	{
			}
        }
        
        
        /// <summary>
        /// Takes only a message or the flag. Other code can catch this type separately from the
        /// rest.
        /// </summary>
        public class Transient : TransportException
        {
            public Transient() : base(false)
        	{
        	}
        	
        	public Transient(string message) : base(message)
        	{
        	}
        	
        	public Transient(bool init) : base(init)
        	{
			}
        }
    }
}
