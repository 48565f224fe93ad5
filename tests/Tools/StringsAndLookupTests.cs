/*
 * Covers the string helpers, the XML localization lookup, schema validation on load, and building
 * a SQL connection string for one role.
 */
using System;
using System.IO;
using System.Globalization;
using WelleTec.Tools.Database;
using WelleTec.Tools.Localization;
using WelleTec.Tools.Text;
using Xunit;
using KeyValuePair = WelleTec.Tools.Types.KeyValuePair;

namespace Fax.Suite.Tests.Tools
{
	/// <summary>
	/// String helpers, the XML localization lookup and the SQL connection strings built per role.
	/// </summary>
	public class StringsAndLookupTests
	{
		[Fact]
		public void StringHelpersParsePairsRangesAndSearchEmptyCollections()
		{
			// The separator can be longer than one character; the key and value are the parts on
			// either side of it.
			var pair = new KeyValuePair("name::fax", "::");
			Assert.Equal("name", pair.Key);
			Assert.Equal("fax", pair.Value);
			// Both bounds are read as hex and both are kept: 0x1a is 26 and 0x1b is 27.
			Assert.Equal(new[] { 26, 27 }, Strings.ParseRange("0x1a-0x1b"));
			// An empty collection gives false rather than throwing.
			Assert.False(Strings.Contains(new string[0], "a", true));
		}

		[Fact]
		public void XmlLocalizationFindsAKeyWithAnApostrophe()
		{
			string file = Path.GetTempFileName();
			try
			{
				// The apostrophe is part of the key's name, and the lookup must still match it
				// exactly.
				File.WriteAllText(file, "<Globalization><Module><Key Name=\"it's\"><Culture Name=\"en\">found</Culture></Key></Module></Globalization>");
				Assert.Equal("found", new XmlLocalizationProvider(file).Find("it's", "reference", new CultureInfo("en-US"), null));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void ValidatedDocumentAppliesItsSchema()
		{
			const string xsd = "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" targetNamespace=\"urn:fax\" elementFormDefault=\"qualified\">"
				+ "<xs:element name=\"pages\" type=\"xs:int\"/></xs:schema>";
			var errors = new System.Collections.ArrayList();
			// "three" is not an xs:int, so Valid is false and the error is added to the list that
			// was passed in.
			var doc = new WelleTec.Tools.Xml.XmlValidatedDocument(System.Xml.XmlReader.Create(new StringReader("<pages xmlns=\"urn:fax\">three</pages>")),
				System.Xml.XmlReader.Create(new StringReader(xsd)), "urn:fax", errors);
			Assert.False(doc.Valid);
			Assert.NotEmpty(errors);
		}

		[Fact]
		public void HiddenPasswordStaysHiddenWithoutAnInitialCatalog()
		{
			var info = new SqlConnectionStringInfo("Data Source=srv;Initial Catalog=WelleTec", "User ID=faxuser;Password=s3cret", "User ID=sa;Password=s3cret");
			// Leaving out the catalog must not also bring the password back into the Admin string.
			Assert.DoesNotContain("s3cret", info.GetString(SqlConnectionStringRole.Admin, SqlConnectionStringOptions.NoInitialCatalog | SqlConnectionStringOptions.HidePassword));
		}
	}
}
