/*
 * Runs wwMenu_Helper.exe with its install, uninstall and rollback actions against a stubbed folder
 * layout in a per-class temp folder. The constructor points MONO_REGISTRY_PATH into that folder,
 * runs the setup.sh stub to build the word folder and its STARTUP subfolder, and creates
 * install/Transit/Help. Run appends the /installPath argument to whatever action is given. Each
 * test seeds files, runs one action and then compares the surviving file names and contents. The
 * last test expects exit code 1 when the action, the install path or both are missing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace SyveTia.Tests
{
    public class WordMenuInstallerTests
    {
        private readonly string mFolder = Programs.NewFolder();
        private readonly string mStartup;
        private readonly string mTransit;
        private readonly Dictionary<string, string> mEnvironment;

        public WordMenuInstallerTests()
        {
            mEnvironment = new Dictionary<string, string> { { "MONO_REGISTRY_PATH", Path.Combine(mFolder, "registry") } };
            // The stub script must succeed before any test runs, because the tests write into
            // STARTUP without creating it. The same environment, including the registry path, is
            // reused for every helper run.
            Assert.Equal(0, Programs.Run("sh", $"\"{Programs.Stubs("word", "setup.sh")}\" \"{Path.Combine(mFolder, "word")}\"", mEnvironment, out string output));
            mStartup = Path.Combine(mFolder, "word", "STARTUP");
            mTransit = Path.Combine(mFolder, "install", "Transit");
            Directory.CreateDirectory(Path.Combine(mTransit, "Help"));
        }

        private int Run(string arguments)
        {
            // The install path is quoted and appended after the caller's arguments, so an empty
            // argument string still passes /installPath.
            return Programs.Mono("wwMenu_Helper.exe", arguments + $" \"/installPath={Path.Combine(mFolder, "install")}\"", mEnvironment);
        }

        [Fact]
        public void InstallReplacesLegacyMenuFilesInWordStartupFolder()
        {
            File.WriteAllText(Path.Combine(mTransit, "transit.dotm"), "new menu");
            // These are legacy names in mixed case, plus Transit.dotm and an unrelated other.dotm.
            // After install, only other.dotm and the newly copied transit.dotm may remain.
            foreach (string name in new[] { "transit.dot", "SYVETIA.DOT", "syvetia.dll", "Transit.dotm", "other.dotm" })
            {
                File.WriteAllText(Path.Combine(mStartup, name), "old");
            }

            Assert.Equal(0, Run("/action=install"));

            Assert.Equal(new[] { "other.dotm", "transit.dotm" }, Directory.GetFiles(mStartup).Select(Path.GetFileName).OrderBy(name => name));
            Assert.Equal("new menu", File.ReadAllText(Path.Combine(mStartup, "transit.dotm")));
        }

        [Fact]
        public void UninstallRemovesMenuManifestsAndHelp()
        {
            File.WriteAllText(Path.Combine(mStartup, "transit.dotm"), "menu");
            Directory.CreateDirectory(Path.Combine(mTransit, "sub"));
            File.WriteAllText(Path.Combine(mTransit, "a.manifest"), "");
            File.WriteAllText(Path.Combine(mTransit, "sub", "b.manifest"), "");
            File.WriteAllText(Path.Combine(mTransit, "transit.dotm"), "menu");

            Assert.Equal(0, Run("/action=uninstall"));

            Assert.Empty(Directory.GetFiles(mStartup));
            // Only transit.dotm may remain among all files below Transit, so manifests at any
            // depth must be gone.
            Assert.Equal(new[] { Path.Combine(mTransit, "transit.dotm") }, Directory.GetFiles(mTransit, "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void RollbackRemovesOnlyHelp()
        {
            File.WriteAllText(Path.Combine(mTransit, "transit.dotm"), "menu");

            Assert.Equal(0, Run("/action=rollback"));

            Assert.False(Directory.Exists(Path.Combine(mTransit, "Help")));
            Assert.True(File.Exists(Path.Combine(mTransit, "transit.dotm")));
        }

        [Fact]
        public void MissingActionOrInstallPathEndsIncomplete()
        {
            Assert.Equal(1, Programs.Mono("wwMenu_Helper.exe", "/action=install", mEnvironment));
            // An empty action with only /installPath still counts as incomplete.
            Assert.Equal(1, Run(""));
            Assert.Equal(1, Programs.Mono("wwMenu_Helper.exe", "", mEnvironment));
        }
    }
}
