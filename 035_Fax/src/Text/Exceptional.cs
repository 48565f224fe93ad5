namespace Fax.Text
{
	using System;
	using System.Net;
	using System.ServiceModel;
	using Fax.Localization;

	/// <summary>
	/// Exceptional represents an error, that is an <see cref="Exception"/> or <see cref="ExceptionDetail"/> object.
	/// </summary>
	public class Exceptional
	{
		/// <summary>
		/// Initializes an Exceptional instance from an <see cref="ExceptionDetail"/> object.
		/// </summary>
		/// <param name="error">The, perhaps faulted, ExceptionDetail instance.</param>
		public Exceptional(ExceptionDetail error)
		{
			if (error == null)
				throw new ArgumentNullException(new LocalizedString(this.GetType(), "NullExceptionDetail", "An Exceptional cannot be created from a null ExceptionDetail."));
			ExceptionDetail = error;
		}

		/// <summary>
		/// Initializes an Exceptional instance from an <see cref="Exception"/> object.
		/// </summary>
		/// <param name="error">The, perhaps faulted, Exception instance.</param>
		public Exceptional(Exception error)
		{
			if (error == null)
				throw new ArgumentNullException(new LocalizedString(this.GetType(), "NullException", "An Exceptional cannot be created from a null Exception."));
			Exception = error;
		}

		/// <summary>
		/// The wrapped <see cref="ExceptionDetail"/> or, if Exception is non-null, null.
		/// </summary>
		public ExceptionDetail ExceptionDetail { get; private set; }

		/// <summary>
		/// The wrapped <see cref="Exception"/> or, if ExceptionDetail is non null, null.
		/// </summary>
		public Exception Exception { get; private set; }

		/// <summary>
		/// Gets the non-null value from either <see cref="Exception"/> or <see cref="ExceptionDetail"/>.
		/// </summary>
		public object Item
		{
			get { return this.Exception ?? (object)this.ExceptionDetail; }
		}

		/// <summary>
		/// The message for the error.
		/// </summary>
		public string Message
		{
			get
			{
				if (this.Exception == null)
					return this.ExceptionDetail.Message;

				var webException = this.Exception as WebException;
				// For HTTP errors the server's status description is preferred over the generic
				// WebException text.
				if (webException != null)
				{
					var httpResponse = webException.Response as HttpWebResponse;
					if (httpResponse != null)
						return httpResponse.StatusDescription;
				}

				return this.Exception.Message;
			}
		}

		/// <summary>
		/// The inner error, another <see cref="Exceptional"/> object.
		/// </summary>
		public Exceptional InnerError
		{
			// The inner error unwraps through the implicit conversions, so a missing inner error
			// gives null rather than throwing.
			get
			{
				if (this.ExceptionDetail != null)
					return (Exceptional)this.ExceptionDetail.InnerException;
				else if (this.IsFaultException)
				{
					// The Detail property is read by reflection because the closed
					// FaultException<T> type is not known here. Its detail is used only when it is
					// an ExceptionDetail; otherwise this falls through to the plain inner
					// exception.
					var exceptionDetail = this.Exception.GetType().GetProperty("Detail").GetValue(this.Exception, null) as ExceptionDetail;
					if (exceptionDetail != null)
						return (Exceptional)exceptionDetail.InnerException;
				}
				return (Exceptional)this.Exception.InnerException;
			}
		}

		/// <summary>
		/// Determines if this exception was created from a <see cref="FaultException"/>.
		/// </summary>
		public bool IsFaultException
		{
			// This is true only for the generic FaultException<T>. A plain FaultException gives
			// false.
			get { return this.Exception != null && this.Exception.GetType().IsGenericType && this.Exception.GetType().GetGenericTypeDefinition() == typeof(FaultException<>); }
		}

		/// <summary>
		/// Gets the stack trace of the error.
		/// </summary>
		public string StackTrace
		{
			get
			{
				if (this.Exception == null)
					return this.ExceptionDetail.StackTrace;

				return this.Exception.StackTrace;
			}
		}

		/// <summary>
		/// Gets the type of the contained <see cref="Item"/>.
		/// </summary>
		public Type ErrorType
		{
			get { return this.Item.GetType(); }
		}

		/// <summary>
		/// Implicitly creates an <see cref="Exceptional"/> instance from an <see cref="Exception"/>.
		/// </summary>
		/// <param name="error">The Exception to be wrapped.</param>
		/// <returns>An Exceptional instance wrapping the specified Exception.</returns>
		public static implicit operator Exceptional(Exception error)
		{
			// Null maps to null rather than throwing, unlike the constructors, so an absent inner
			// error converts cleanly.
			if (error == null)
				return null;
			return new Exceptional(error);
		}

		/// <summary>
		/// Implicitly creates an <see cref="Exceptional"/> instance from an <see cref="ExceptionDetail"/>.
		/// </summary>
		/// <param name="error">The ExceptionDetail to be wrapped.</param>
		/// <returns>An Exceptional instance wrapping the specified ExceptionDetail.</returns>
		public static implicit operator Exceptional(ExceptionDetail error)
		{
			if (error == null)
				return null;
			return new Exceptional(error);
		}

		/// <summary>
		/// Creates a string representation of the <see cref="Exceptional"/>.
		/// </summary>
		/// <returns>A string representing the <see cref="Exceptional"/>.</returns>
		public override string ToString()
		{
			string format = "{0}: {1}\nInner Exception: {2}";
			string type = this.Exception != null ? "Exception" : "ExceptionDetail";
			string message = this.Message;
			// This recurses through the whole inner chain, so the output nests one "Inner
			// Exception:" per level.
			object innerError = this.InnerError != null ? this.InnerError.ToString() : "null";
			return string.Format(format, type, message, innerError);
		}
	}
}
