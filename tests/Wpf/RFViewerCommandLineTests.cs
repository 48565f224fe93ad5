using System.Linq;
using Fax.Text;
using Xunit;

namespace Fax.Suite.Tests.Wpf
{
    /// <summary>
    /// RFViewer's command line, read as AppModel.ProcessCommandLine reads it. AppModel itself is a Fax.XamlTools
    /// ModelBase, whose type needs PresentationFramework, which Mono lacks; so the reads are made here on the same
    /// CommandLineBuilder with the same calls.
    /// </summary>
    public class RFViewerCommandLineTests
    {
        [Fact]
        public void TheFaxClientsArgumentsGiveTheDocumentsTitleAndSource()
        {
            var cmdLine = new CommandLineBuilder(new[]
            {
                @"C:\Faxes\fax.000.tif", "-title=Invoice &quote42&quote", "-image=C:\\Faxes\\enhanced.tif|Enhanced Image",
                "-image=C:\\Faxes\\second.tif", "-text=C:\\Faxes\\ocr.txt|OCR", "-readonly", "-sourceProcess=1234"
            });

            Assert.Null(cmdLine.GetValue<string>("-language", null));
            Assert.False(cmdLine.GetSwitch("-deleteOnExit"));
            Assert.True(cmdLine.GetSwitch("-readonly"));
            Assert.Equal("Invoice \"42\"", cmdLine.GetValue<string>("-title", null).Replace("&quote", "\""));
            Assert.Equal(new[] { @"C:\Faxes\fax.000.tif" }, cmdLine.GetAnonymousArguments("-"));
            Assert.Equal(1234, cmdLine.GetValue("-sourceProcess", 0));
            Assert.Equal(0, cmdLine.GetValue("-sourceServer", 0));
            Assert.Equal(new[] { @"C:\Faxes\enhanced.tif|Enhanced Image", @"C:\Faxes\second.tif" },
                cmdLine.GetArguments().Where(arg => arg.Name == "-image").Select(arg => arg.Value));
            Assert.Equal(new[] { @"C:\Faxes\ocr.txt|OCR" }, cmdLine.GetArguments().Where(arg => arg.Name == "-text").Select(arg => arg.Value));
        }
    }
}
