/*
 * Exposes one localized text row as four read-write strings: namespace, key, ISO language name and
 * text. Each property reads or writes its column through the base row's accessors.
 */
using System.Data;
using WelleTec.Api.Common;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// One localized text (a Globalization row).
	/// </summary>
	public class GlobalizationElement : ApiBaseRow
	{
		/// <summary>
		/// This constructor passes no row to the base class. The one below wraps a row that was
		/// already read.
		/// </summary>
		internal GlobalizationElement(Server ServerConnection, object Parent) : base(ServerConnection, Parent) { }

		internal GlobalizationElement(Server ServerConnection, object Parent, DataRow row) : base(ServerConnection, Parent, row) { }

		public string Namespace
		{
			get { return get_strProp(Column.Globalization.Namespace); }
			set { set_Prop(Column.Globalization.Namespace, value); }
		}

		public string LocKey
		{
			get { return get_strProp(Column.Globalization.LocKey); }
			set { set_Prop(Column.Globalization.LocKey, value); }
		}

		public string IsoLanguageName
		{
			get { return get_strProp(Column.Globalization.IsoLanguageName); }
			set { set_Prop(Column.Globalization.IsoLanguageName, value); }
		}

		public string Data
		{
			get { return get_strProp(Column.Globalization.Data); }
			set { set_Prop(Column.Globalization.Data, value); }
		}
	}
}
