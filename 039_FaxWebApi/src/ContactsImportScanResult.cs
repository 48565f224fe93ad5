/*
 * Scan outcome: a mapping type, the source column count and target column choices. Rows is a
 * jagged array holding one string array per row.
 */
namespace Fax.WebApi
{
	public class ContactsImportScanResult
	{
		public string Summary { get; set; }

		public string MappingType { get; set; }
		public int SourceColumnCount { get; set; }
		public ItemDescriptor[] TargetColumns { get; set; }

		public string[][] Rows { get; set; }
	}
}
