/*
 * Defines client exception types that all pass their message and inner exception straight through
 * to System.ApplicationException, adding no fields or behaviour of their own.
 */
using System;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
    /// <summary>
    /// Base of every client error here, so catching LorvidexException also catches password, server
    /// and delegation failures.
    /// </summary>
    public class LorvidexException : System.ApplicationException
    {
        public LorvidexException()
            : base()
        {}

        public LorvidexException(string message)
               : base(message)
        {}

        public LorvidexException(string message, Exception inner)
            : base(message, inner)
        { }
    }

    /// <summary>
    /// Offers only a parameterless constructor and a message-plus-inner one, so a message without
    /// an inner exception cannot be passed directly.
    /// </summary>
    public class PasswordException : LorvidexException
    {
        public PasswordException()
            : base()
        {}
        public PasswordException(string strMessage, Exception exInner)
               : base(strMessage, exInner)
        { }
    }

	/// <summary>
	/// Has no parameterless constructor, so every instance is created with a message string.
	/// </summary>
	public class InvalidServerException : LorvidexException
	{
	    public InvalidServerException(string strMessage, System.Exception inner) : base(strMessage,inner) {  }
	    public InvalidServerException(string strMessage) : base(strMessage){}
	}

	 public class NoDelegateAuthorityException : LorvidexException
    {
        /// <summary>
        /// All three constructors forward unchanged to the matching base constructor.
        /// </summary>
        public NoDelegateAuthorityException()
            : base()
        {}

        public NoDelegateAuthorityException(string message, System.Exception inner) : base(message, inner)
        { }

        public NoDelegateAuthorityException(string message) : base(message)
        { }
    }
}
