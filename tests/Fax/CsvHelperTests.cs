/*
 * Writes values with CsvHelper.AppendValue, parses the line back with ParseCsv, and checks that
 * quote characters inside values do not shift the columns.
 */
using System.Text;
using Fax.Text;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// CsvHelper: values written with AppendValue are read back by ParseCsv in their columns.
    /// </summary>
    public class CsvHelperTests
    {
        [Fact]
        public void ValueWithOneQuoteKeepsTheColumns()
        {
            var line = new StringBuilder();
            CsvHelper.AppendValue(line, "12\" monitor");
            CsvHelper.AppendValue(line, "Acme", false);
            // A lone quote inside a value is dropped on the way back: 12" monitor reads as 12
            // monitor, still in the first column.
            Assert.Equal(new[] { "12 monitor", "Acme" }, CsvHelper.ParseCsv(line.ToString()));
        }

        [Fact]
        public void QuotedValueWithCommaKeepsTheColumns()
        {
            var line = new StringBuilder();
            CsvHelper.AppendValue(line, "\"Acme, Inc\"");
            CsvHelper.AppendValue(line, "Bob", false);
            // The outer quotes are stripped and the comma between them stays part of the value,
            // giving two columns rather than three.
            Assert.Equal(new[] { "Acme, Inc", "Bob" }, CsvHelper.ParseCsv(line.ToString()));
        }
    }
}
