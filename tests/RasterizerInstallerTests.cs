/*
 * Exercises the rasterizer helper executable end to end in a temp folder of its own. The
 * constructor points SYVETIA_SPOOL_DIR into that folder and puts the winspool stubs folder first
 * on LD_LIBRARY_PATH and PATH for the child process. One test installs from a small PPD file and
 * then inspects the spool folder for the driver files and the printer entry. The other passes a
 * PPD path that does not exist and expects exit code 0 with no printers folder created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyveTia.RasterizerHelper;
using Xunit;

namespace SyveTia.Tests
{
    public class RasterizerInstallerTests
    {
        private readonly string mFolder = Programs.NewFolder();
        private readonly Dictionary<string, string> mEnvironment;

        public RasterizerInstallerTests()
        {
            string winspool = Programs.Stubs("winspool");
            mEnvironment = new Dictionary<string, string>
            {
                { "SYVETIA_SPOOL_DIR", Path.Combine(mFolder, "spool") },
                { "LD_LIBRARY_PATH", winspool },
                { "PATH", winspool + ":" + Environment.GetEnvironmentVariable("PATH") },
            };
        }

        [Fact]
        public void InstallAddsDriverAndPrinter()
        {
            string ppd = Path.Combine(mFolder, "syvetia.ppd");
            File.WriteAllText(ppd, "*PPD-Adobe: \"4.3\"");

            Assert.Equal(0, Programs.Mono("SyveTia.RasterizerHelper.exe", $"\"/rasterizerPath={ppd}\"", mEnvironment));

            string driver = Path.Combine(mFolder, "spool", "driver");
            // The PPD is expected under the upper-case name SYVETIA.PPD, with its content
            // unchanged.
            Assert.Equal("*PPD-Adobe: \"4.3\"", File.ReadAllText(Path.Combine(driver, "SYVETIA.PPD")));
            foreach (string file in new[] { "PSCRIPT.NTF", "PSCRIPT5.DLL", "PS5UI.DLL", "PSCRIPT.HLP" })
            {
                Assert.True(File.Exists(Path.Combine(driver, file)), file);
            }
            Assert.Contains("DriverName=SyveTia Rasterizer", File.ReadAllText(Path.Combine(mFolder, "spool", "printers", "SyveTia Rasterizer")));

            // The environment dictionary only reaches the child process, so the same spool folder
            // is set in the test process itself before IsInstalled is evaluated here.
            Environment.SetEnvironmentVariable("SYVETIA_SPOOL_DIR", Path.Combine(mFolder, "spool"));
            Assert.True(SyveTiaRasterizer.IsInstalled);
        }

        [Fact]
        public void MissingPpdInstallsNothing()
        {
            Assert.Equal(0, Programs.Mono("SyveTia.RasterizerHelper.exe", $"\"/rasterizerPath={Path.Combine(mFolder, "none.ppd")}\"", mEnvironment));

            Assert.False(Directory.Exists(Path.Combine(mFolder, "spool", "printers")));
        }
    }
}
