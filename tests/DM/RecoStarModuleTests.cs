/*
 * Runs the OCR module as a separate Mono process on a small file named fax.tif and checks what its
 * standard output says when it refuses. Each Run builds the module's expected folder tree under a
 * temporary folder that is unique to this instance. It points ProgramFiles and Mono's registry
 * path at that folder and, if asked, writes an empty licence file into the Bin folder. Dispose
 * deletes the whole tree once the test is done.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Fax.Suite.Tests.DM
{
    /// <summary>
    /// Runs RecoStarModule.exe from its start (WelleTec.GlobalAppStart) under Mono on an image file, with the
    /// product folder (%ProgramFiles%\WelleTec) in a temporary folder.
    /// </summary>
    public class RecoStarModuleTests : IDisposable
    {
        /// <summary>
        /// The folder is unique per instance, and xUnit creates a new instance for each test, so
        /// separate tests work in separate trees.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "RecoStarTest" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        string Run(string args, bool licenceFile)
        {
            string bin = Path.Combine(folder, "WelleTec", "WorkSrv", "CDT", "RecoStar", "Bin");
            Directory.CreateDirectory(bin);
            if (licenceFile)
                File.WriteAllText(Path.Combine(bin, "RSO2-NET.501"), "");
            // The file is rewritten on every Run in the working folder, so the relative argument
            // -i fax.tif finds it.
            File.WriteAllBytes(Path.Combine(folder, "fax.tif"), new byte[] { 0x49, 0x49, 0x2A, 0 });
            // The module path is quoted so that a base directory containing spaces stays one
            // argument; args is appended as given and split by Mono.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RecoStarModule.exe") + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = folder,
            };
            // The module's lookup of %ProgramFiles% lands in the temporary tree, where the Bin
            // folder created above lives.
            info.EnvironmentVariables["ProgramFiles"] = folder;
            // MONO_IOMAP=all lets Windows-style paths, with backslashes and any letter case,
            // resolve on a case-sensitive file system.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(folder, "registry"); // no install settings of this machine
            using (var process = Process.Start(info))
            {
                // Output is read to the end before waiting, because waiting first could block for
                // good once the child fills the pipe buffer.
                string output = process.StandardOutput.ReadToEnd();
                // A run longer than 60000 ms fails the assertion instead of hanging the test.
                Assert.True(process.WaitForExit(60000));
                return output;
            }
        }

        [Fact]
        public void OcrOfAnImageReachesTheEngineWhichRefusesWithoutLicence()
        {
            // With the licence file present and a full command line, the module passes its own
            // checks and reaches the engine, and the output reports the engine's refusal.
            string output = Run("-t 0 -i fax.tif -o fax.txt -s 0 -b 1 -e 1 -c US", true);

            Assert.Contains("Failed to convert the input file fax.tif. Reason: RecoStar License Load Error", output);
            Assert.Contains("No RecoStar runtime licence", output);
        }

        /// <summary>
        /// Three refusals that happen before the engine: no licence file, a command line without
        /// -c, and output type 5 instead of 0.
        /// </summary>
        [Theory]
        [InlineData("-t 0 -i fax.tif -o fax.txt -s 0 -b 1 -e 1 -c US", false, "Licence file")]
        [InlineData("-t 0 -i fax.tif -o fax.txt -s 0 -b 1 -e 1", true, null)]
        [InlineData("-t 5 -i fax.tif -o fax.txt -s 0 -b 1 -e 1 -c US", true, null)]
        public void RefusedBeforeTheEngine(string args, bool licenceFile, string reason)
        {
            string output = Run(args, licenceFile);

            // Without the licence file the module refuses by itself; an incomplete command line (or an
            // unsupported output type) converts nothing and reports nothing.
            if (reason == null)
                Assert.DoesNotContain("convert", output);
            else
                Assert.Contains("Reason: InitRecoStar - Load License file: " + reason, output);
            // No case may report success, whatever its reason.
            Assert.DoesNotContain("SUCCESS", output);
        }
    }
}
