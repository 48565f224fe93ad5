/*
 * Exercises ServiceCommandLineBuilder and CommandLineBuilder by parsing argument arrays, building
 * command-line text and parsing that text back. The service tests expect one mode switch. In them,
 * -launch and unrecognised switches pass Validate in run mode but are rejected with -query, and
 * conflicting modes or malformed values make Validate throw CommandLineException. The plain
 * builder tests cover value quoting, anonymous arguments, typed defaults for absent names and
 * command files read one argument per line.
 */
using Fax.Text;
using Fax.Windows.Services;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// Command lines of the service executables: ServiceCommandLineBuilder (on Fax.Text's CommandLineBuilder) reads
    /// and writes the mode switches and the -instance/-language values.
    /// </summary>
    public class CommandLineTests
    {
        [Fact]
        public void ParsesAndBuildsServiceCommandLines()
        {
            // Element zero is the executable name, as in every array passed here. '-instance=2'
            // supplies the text after the equals sign as the value, and -language, being absent,
            // stays null.
            var parsed = new ServiceCommandLineBuilder(new[] { "FaxService.exe", "-start", "-instance=2" });
            parsed.Validate();
            Assert.Equal(ServiceMode.Start, parsed.Mode);
            Assert.Equal("2", parsed.Instance);
            Assert.Null(parsed.Language);

            var built = new ServiceCommandLineBuilder { Mode = ServiceMode.Stop, Instance = "Sales Fax" };
            // Setting Mode again replaces Stop, so only -query is written. The instance comes
            // first and is quoted because its value contains a space.
            built.Mode = ServiceMode.Query;
            var text = built.ToString();
            Assert.Equal("-instance=\"Sales Fax\" -query", text);

            // ParseCommandLine splits the text back into arguments and respects the quotes, so the
            // round trip gives Query and the unquoted instance. -launch was never set, so Launch
            // is false.
            var reparsed = new ServiceCommandLineBuilder(CommandLineBuilder.ParseCommandLine("FaxService.exe " + text));
            reparsed.Validate();
            Assert.Equal(ServiceMode.Query, reparsed.Mode);
            Assert.Equal("Sales Fax", reparsed.Instance);
            Assert.False(reparsed.Launch);
        }

        [Fact]
        public void OnlyRunModeToleratesOtherArguments()
        {
            // With no mode switch the mode is Run, and here both -launch and the unrecognised
            // -debugwindow pass Validate. With -query, each of them makes Validate throw below.
            var runMode = new ServiceCommandLineBuilder(new[] { "FaxService.exe", "-launch", "-debugwindow" });
            runMode.Validate();
            Assert.Equal(ServiceMode.Run, runMode.Mode);
            Assert.True(runMode.Launch);

            Assert.Throws<CommandLineException>(() => new ServiceCommandLineBuilder(new[] { "FaxService.exe", "-query", "-debugwindow" }).Validate());
            Assert.Throws<CommandLineException>(() => new ServiceCommandLineBuilder(new[] { "FaxService.exe", "-query", "-launch" }).Validate());
        }

        [Fact]
        public void RejectsConflictingModesAndMissingValues()
        {
            // Each case fails Validate: two mode switches, -instance with no value, and a value
            // attached to a switch that takes none.
            Assert.Throws<CommandLineException>(() => new ServiceCommandLineBuilder(new[] { "FaxService.exe", "-start", "-stop" }).Validate());
            Assert.Throws<CommandLineException>(() => new ServiceCommandLineBuilder(new[] { "FaxService.exe", "-start", "-instance" }).Validate());
            Assert.Throws<CommandLineException>(() => new ServiceCommandLineBuilder(new[] { "FaxService.exe", "-start=now" }).Validate());
        }

        [Fact]
        public void BuildsAndReadsPlainArguments()
        {
            var builder = new CommandLineBuilder(new[] { "viewer.exe", "page.tif", "-n=2" });
            // Append writes name=value, wrapping the value in quotes and escaping its inner quotes
            // with backslashes. The constructor's arguments, executable included, are written as
            // given.
            builder.Append("-title", "say \"hi\" now");
            Assert.Equal("viewer.exe page.tif -n=2 -title=\"say \\\"hi\\\" now\"", builder.ToString());
            // Only page.tif comes back. Both viewer.exe and the '-'-prefixed -n=2 are left out.
            Assert.Equal(new[] { "page.tif" }, builder.GetAnonymousArguments("-", true));
            // Names that are absent return the default passed in: 5 for -count and the given
            // Version for -version.
            Assert.Equal(5, builder.GetValue<int?>("-count", 5));
            Assert.Equal(new System.Version(1, 2), builder.GetValue("-version", new System.Version(1, 2)));
        }

        [Fact]
        public void IncludesACommandFileWithOneArgumentPerLine()
        {
            var file = System.IO.Path.GetTempFileName();
            // Each line of the file becomes one argument. The quoted instance keeps its quotes in
            // ToString, and the trailing line break adds no argument.
            System.IO.File.WriteAllText(file, "-instance=\"Sales Fax\"\r\n-language=de\r\n-start\r\n");
            var builder = new CommandLineBuilder(new[] { "FaxService.exe" });
            builder.Include(file);
            // The file is deleted right after Include, so the assertions below read only the
            // arguments Include added.
            System.IO.File.Delete(file);
            Assert.Equal("FaxService.exe -instance=\"Sales Fax\" -language=de -start", builder.ToString());
            Assert.Equal("de", builder.GetValue<string>("-language"));
            Assert.True(builder.GetSwitch("-start"));
        }
    }
}
