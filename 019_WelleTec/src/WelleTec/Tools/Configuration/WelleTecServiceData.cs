using System;
using System.Data;

namespace WelleTec.Tools.Configuration
{
	/// <summary>
	/// Typed data set over the service descriptor table (the WelleTecProcessInfoXML resource). Each
	/// WelleTecServiceInfo row is one service: Key is its ProductInfo.Service name, and the other
	/// columns are named after the ProcessDescriptor members they fill.
	/// </summary>
	public class WelleTecServiceData : DataSet
	{
		private static readonly string[] ColumnNames =
		{
			"Key", "Name", "Display", "Exe", "Publisher", "Description", "StartOrder", "StopOrder", "Type",
			"service", "maxInstances", "StartMode", "RegKey", "ServiceAccountPrefix", "RemoteRegValueName",
		};

		private readonly WelleTecServiceInfoDataTable table = new WelleTecServiceInfoDataTable();

		public WelleTecServiceData()
		{
			DataSetName = "WelleTecServiceData";
			Tables.Add(table);
		}

		public WelleTecServiceInfoDataTable WelleTecServiceInfo
		{
			get { return table; }
		}

		public class WelleTecServiceInfoDataTable : DataTable
		{
			public WelleTecServiceInfoDataTable()
				: base("WelleTecServiceInfo")
			{
				foreach (string column in ColumnNames)
					Columns.Add(column, typeof(string));
			}

			protected override Type GetRowType()
			{
				return typeof(WelleTecServiceInfoRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new WelleTecServiceInfoRow(builder);
			}
		}

		public class WelleTecServiceInfoRow : DataRow
		{
			internal WelleTecServiceInfoRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public string Key
			{
				get { return (string)this["Key"]; }
				set { this["Key"] = value; }
			}
		}
	}
}
