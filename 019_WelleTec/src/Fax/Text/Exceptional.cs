/*
 * Wraps either a CLR Exception or a WCF ExceptionDetail behind one set of properties, so callers
 * read the message, stack trace and inner error the same way for both. Exactly one of the two is
 * set, depending on the constructor used. The implicit conversions turn null into a null
 * Exceptional, and InnerError relies on that to end the chain.
 */
using System;
using System.Net;
using System.ServiceModel;
using Fax.Localization;

namespace Fax.Text
{
	public class Exceptional
	{
		public Exceptional(ExceptionDetail error)
		{
			if (error == null)
				throw new ArgumentNullException(new LocalizedString(GetType(), "NullExceptionDetail", "An Exceptional cannot be created from a null ExceptionDetail."));
			else
				ExceptionDetail = error;
		}

		public Exceptional(Exception error)
		{
			if (error == null)
				throw new ArgumentNullException(new LocalizedString(GetType(), "NullException", "An Exceptional cannot be created from a null Exception."));
			else
				Exception = error;
		}

		public ExceptionDetail ExceptionDetail { get; private set; }

		public Exception Exception { get; private set; }

		public object Item
		{
			get
			{
				// Exception takes precedence when set; otherwise the ExceptionDetail is returned.
				return (Exception != null) ? (object)Exception : (object)ExceptionDetail;
			}
		}

		public string Message
		{
			get
			{
				if (Exception == null)
					return ExceptionDetail.Message;
				// For a WebException carrying an HTTP response, the server's status description,
				// such as "Not Found", is returned instead of the exception text.
				WebException webEx = Exception as WebException;
				if (webEx != null)
				{
					HttpWebResponse response = webEx.Response as HttpWebResponse;
					if (response != null)
						return response.StatusDescription;
				}
				return Exception.Message;
			}
		}

		public Exceptional InnerError
		{
			get
			{
				if (ExceptionDetail != null)
					return (Exceptional)ExceptionDetail.InnerException;
				// For a FaultException<T>, the Detail property is read by reflection. If it holds
				// an ExceptionDetail, that detail's inner detail is used; otherwise the code falls
				// back to the Exception's own InnerException.
				if (IsFaultException)
				{
					var detail = Exception.GetType().GetProperty("Detail").GetValue(Exception, new object[] { }) as ExceptionDetail;
					if (detail != null)
						return (Exceptional)detail.InnerException;
				}
				return (Exceptional)Exception.InnerException;
			}
		}

		public bool IsFaultException
		{
			get
			{
				// True only for a closed generic FaultException<T>; a non-generic FaultException
				// gives false.
				return Exception != null && Exception.GetType().IsGenericType && Exception.GetType().GetGenericTypeDefinition() == typeof(FaultException<>);
			}
		}

		public string StackTrace
		{
			get
			{
				return (Exception == null) ? ExceptionDetail.StackTrace : Exception.StackTrace;
			}
		}

		public Type ErrorType
		{
			get
			{
				return Item.GetType();
			}
		}

		public static implicit operator Exceptional(Exception error)
		{
			return error != null ? new Exceptional(error) : (Exceptional)null;
		}

		public static implicit operator Exceptional(ExceptionDetail error)
		{
			return error != null ? new Exceptional(error) : (Exceptional)null;
		}

		public override string ToString()
		{
			// The ToString of InnerError is used, so the whole inner chain is written out
			// recursively.
			return string.Format("{0}: {1}\nInner Exception: {2}", Exception != null ? "Exception" : "ExceptionDetail", Message, InnerError ?? (object)"null");
		}
	}
}
