using System;
using System.Reflection;
using System.IO;

namespace WelleTec.Tools
{
	public class Resources
	{
		private Assembly ass;
		private string Namespace
		{
			// The first exported type's namespace is used as the resource prefix. An assembly with
			// no public types makes this index fail.
			get { return ass.GetExportedTypes()[0].Namespace; }
		}

		/// <summary>
		/// GetCallingAssembly gives the assembly that called this constructor, so resources come
		/// from the caller rather than from this library.
		/// </summary>
		public Resources()
			: this(Assembly.GetCallingAssembly())
		{ }

		public Resources(Assembly _ass)
		{
			ass = _ass;
		}

		public System.IO.Stream GetResStream(string strFolderName, string strFileName)
		{
			// Folder and file are joined with a dot: folder Icons and file app.ico become
			// Icons.app.ico, then the namespace prefix is added.
			return GetResStream(String.Format("{0}.{1}", strFolderName, strFileName));
		}
		public System.IO.Stream GetResStream(string strPath)
		{
			// Gets the Namespace by querying the assembly this instance was created for
			// You cannot assume that the application calling resources in the DLL is the daddy assembly so we use the assembly passed by the application utilizing this class
			strPath = String.Format("{0}.{1}", this.Namespace, strPath);

			// Get resources
			System.IO.Stream strm = ass.GetManifestResourceStream(strPath);

			// Returns null when no resource has that name; the caller owns the stream.
			return strm;
		}

		public object GetResObject(Type type, string strFolderName, string strFileName)
		{
			return GetResObject(type, String.Format("{0}.{1}", strFolderName, strFileName));
		}

		public object GetResObject(Type type, String strPath)
		{
			Stream strm = GetResStream(strPath);

			// The type needs a constructor taking one Stream argument; a missing resource passes
			// null to it.
			object o = Activator.CreateInstance(type, new object[] { strm });

			return o;
		}

		public System.Drawing.Icon GetResIcon(string strFolderName, string strFileName)
		{
			System.Drawing.Icon myIcon = null;

			System.IO.Stream iconStream = GetResStream(strFolderName, strFileName);
			if (iconStream != null)
			{
				myIcon = new System.Drawing.Icon(iconStream);
			}

			return myIcon;
		}


		public System.Drawing.Icon GetResIcon(string strPath)
		{
			System.Drawing.Icon myIcon = null;

			System.IO.Stream iconStream = GetResStream(strPath);
			if (iconStream != null)
			{
				myIcon = new System.Drawing.Icon(iconStream);
			}

			return myIcon;
		}
	}
}
