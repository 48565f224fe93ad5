using System;
using System.Runtime.Serialization;

namespace Fax.Installation
{
    /// <summary>
    /// General purpose InstallException.
    /// </summary>
	[Serializable]
	public class InstallException : Exception
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
	    public InstallException() : base()
	    {
	    }

        /// <summary>
        /// Class constructor.
        /// </summary>
	    public InstallException(string message) : base(message)
	    {
	    }
	
	    /// <summary>
	    /// Class constructor.
	    /// </summary>
	    public InstallException(string message, Exception inner) : base(message, inner)
	    {
	    }
	
	    /// <summary>
	    /// Serialization constructor.
	    /// </summary>
	    protected InstallException(SerializationInfo info, StreamingContext context) : base(info, context)
	    {
	    }

        /// <summary>
        /// Gets or sets the exception thrown by <see cref="IInstaller.Uninstall"/> if a rollback was necessary.
        /// Otherwise, this gets set to null.
        /// </summary>
	    public Exception RollbackError
	    {
	        // This stays null unless the code that runs the rollback sets it; none of the
	        // constructors assign it.
	        get;
	        set;
	    }
	}
}
