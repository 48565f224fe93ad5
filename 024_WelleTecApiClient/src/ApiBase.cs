using System;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// Base of every object of the client object model: the server session it belongs to and the
	/// object that holds it.
	/// </summary>
	public class ApiBase
	{
		protected Server m_server;
		protected object m_parent;

		/// <summary>
		/// Called with every table selected and every row saved, when set.
		/// </summary>
		public static IApiBaseHook Hook { get; set; }

		public ApiBase(Server ServerConnection, object Parent)
		{
			m_server = ServerConnection;
			m_parent = Parent;
		}

		/// <summary>
		/// The server session.
		/// </summary>
		public Server Server
		{
			get { return m_server; }
		}

		/// <summary>
		/// The object that holds this one.
		/// </summary>
		public object Parent
		{
			get { return m_parent; }
		}

		/// <summary>
		/// A text of this object's namespace in the session's UI culture, from the server's
		/// Globalization table.
		/// </summary>
		protected string GetGlobalizedString(string strKey, string strDefault)
		{
			return m_server.LoadGlobalization(GetType().Namespace, false)
				.GetElement(strKey, m_server.ConnectionInfo.UICultureName, strDefault).Data;
		}
	}
}
