using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using SyveTia.Publish.Express;
using Xunit;

namespace SyveTia.Tests
{
    public class InstallerHelperTests
    {
        private const string Shortcut = "SyveTia ePublisher Express (64-bit).lnk";
        private const string Client = "SyveTiaFM=Standard, SyveTia FrameMaker, wwfm.dll, all";

        private readonly string mFolder = Programs.NewFolder();
        private readonly string mInstall;
        private readonly string mApplication;
        private readonly Dictionary<string, string> mEnvironment;

        public InstallerHelperTests()
        {
            string home = Path.Combine(mFolder, "home");
            mEnvironment = new Dictionary<string, string>
            {
                { "MONO_REGISTRY_PATH", Path.Combine(mFolder, "registry") },
                { "HOME", home },
                { "XDG_CONFIG_HOME", Path.Combine(home, ".config") },
                { "XDG_DATA_HOME", Path.Combine(home, ".local", "share") },
                { "ALLUSERSPROFILE", Path.Combine(mFolder, "allusers") },
                { "TMPDIR", Path.Combine(mFolder, "tmp") },
            };
            mInstall = Path.Combine(mFolder, "install");
            mApplication = Path.Combine(mInstall, "ePublisher Express", "SyveTia.ePublisherExpress.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(mApplication));
            File.Copy(Programs.Stubs("ePublisher Express", "SyveTia.ePublisherExpress.exe"), mApplication);
            Directory.CreateDirectory(Path.Combine(mFolder, "tmp", "SyveTia"));
            Directory.CreateDirectory(Path.Combine(mFolder, "allusers", "Desktop"));
            Directory.CreateDirectory(Path.Combine(home, ".config", "Microsoft\\Internet Explorer\\Quick Launch"));
            File.WriteAllText(Path.Combine(mInstall, "Adapters\\FrameMaker\\clientlist.xml"), "<clients><client name='SyveTiaFM'>Standard, SyveTia FrameMaker, wwfm.dll, all</client></clients>");
        }

        private string Run(string action)
        {
            Assert.Equal(0, Programs.Mono("SyveTia.InstallerHelper.exe", $"/action={action} \"/installPath={mInstall}\" /quickLaunchCheck=1 /desktopCheck=1", mEnvironment));
            return Path.Combine(mFolder, "registry", "LocalMachine", "software", "syvetia");
        }

        // A FrameMaker stand-in: its registry key and its maker.ini
        private string InstallFrameMaker(string version, string makerIni)
        {
            string folder = Path.Combine(mFolder, "framemaker" + version);
            Assert.Equal(0, Programs.Run("sh", $"\"{Programs.Stubs("framemaker", "setup.sh")}\" \"{folder}\" {version}", mEnvironment, out string output));
            File.WriteAllText(Path.Combine(folder, "maker.ini"), makerIni);
            return Path.Combine(folder, "maker.ini");
        }

        private static Dictionary<string, string> RegistryValues(string keyFolder)
        {
            return XDocument.Load(Path.Combine(keyFolder, "values.xml")).Root.Elements("value").ToDictionary(value => (string)value.Attribute("name"), value => value.Value);
        }

        // The local path that a .lnk file's LinkInfo names
        private static string LinkTarget(string linkPath)
        {
            byte[] link = File.ReadAllBytes(linkPath);
            Assert.Equal(0x4C, link[0]);
            Assert.Equal(new byte[] { 0x01, 0x14, 0x02, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46 }, link.Skip(4).Take(16));
            int start = 0x4C + System.BitConverter.ToInt32(link, 0x4C + 16);
            return Encoding.UTF8.GetString(link, start, System.Array.IndexOf(link, (byte)0, start) - start);
        }

        private string[] Shortcuts()
        {
            return new[]
            {
                Path.Combine(mFolder, "allusers", "SyveTia", "ePublisher Express", Shortcut),
                Path.Combine(mFolder, "home", ".config", "Microsoft\\Internet Explorer\\Quick Launch", Shortcut),
                Path.Combine(mFolder, "allusers", "Desktop", Shortcut),
            };
        }

        [Fact]
        public void InstallRegistersMachineFrameMakerClientsAndShortcuts()
        {
            string withoutClients = InstallFrameMaker("15.0", "[Preferences]\n");
            string withOldClient = InstallFrameMaker("16.0", "[APIClients]\nOther=Standard, Other, other.dll, all\nSyveTiaFM=Standard, Old, old.dll, all\n\n[Fonts]\n");

            string syveTiaKey = Run("install");
            string machineID = RegistryValues(syveTiaKey)["MachineID"];
            Run("install");

            Assert.NotEmpty(machineID);
            Assert.Equal(machineID, RegistryValues(syveTiaKey)["MachineID"]);
            Assert.Equal($"[Preferences]\n[APIClients]\n{Client}\n", File.ReadAllText(withoutClients));
            Assert.Equal($"[APIClients]\nOther=Standard, Other, other.dll, all\n{Client}\n\n[Fonts]\n", File.ReadAllText(withOldClient));
            Assert.Equal(Path.GetDirectoryName(withOldClient), RegistryValues(Path.Combine(syveTiaKey, "framemaker"))["16.0"]);
            Assert.All(Shortcuts(), shortcut => Assert.Equal(mApplication, LinkTarget(shortcut)));
        }

        [Fact]
        public void InstallWithoutFrameMakerRecordsNoConnection()
        {
            string syveTiaKey = Run("install");

            Assert.False(Directory.Exists(Path.Combine(syveTiaKey, "framemaker")));
            Assert.True(File.Exists(Shortcuts()[0]));
        }

        [Fact]
        public void CommitCleansPreferencesAndRegistersApplication()
        {
            string preferences = Path.Combine(mFolder, "home", ".local", "share", RedstoneApplication.RELATIVE_APPLICATION_PREFERENCES_ROOT_PATH, RedstoneApplication.PREVIOUS_VERSION_DIRECTORY_NAMES[0]);
            Directory.CreateDirectory(preferences);
            foreach (string name in new[] { "toolbar-wrp.pref", "dockstate-wrp.pref", "other.pref" })
            {
                File.WriteAllText(Path.Combine(preferences, name), "");
            }
            File.WriteAllText(Path.Combine(preferences, "Preferences.xml"), "<preferences>\n<property name=\"General/DefaultDirectoriesCreated\">True</property>\n<property name=\"General/Other\">True</property>\n</preferences>\n");

            Assert.Equal(0, Programs.Mono("SyveTia.InstallerHelper.exe", $"/action=commit \"/installPath={mInstall}\" /silent=1", mEnvironment));

            Assert.Equal(new[] { "Preferences.xml", "other.pref" }, Directory.GetFiles(preferences).Select(Path.GetFileName).OrderBy(name => name, System.StringComparer.Ordinal));
            Assert.Equal("<preferences>\n<property name=\"General/DefaultDirectoriesCreated\">False</property>\n<property name=\"General/Other\">True</property>\n</preferences>\n", File.ReadAllText(Path.Combine(preferences, "Preferences.xml")));
            Assert.False(Directory.Exists(Path.Combine(mFolder, "tmp", "SyveTia")));
            Assert.Equal("--register --silent\n", File.ReadAllText(Path.Combine(mInstall, "ePublisher Express", "started.txt")));
        }

        [Fact]
        public void RollbackRemovesHelpersAdaptersAndHelp()
        {
            foreach (string folder in new[] { "Helpers/htmlhelp", "Adapters/FrameMaker", "ePublisher Express/Help" })
            {
                Directory.CreateDirectory(Path.Combine(mInstall, folder));
            }

            Run("rollback");

            Assert.Equal(new[] { "ePublisher Express" }, Directory.GetDirectories(mInstall).Select(Path.GetFileName));
            Assert.Equal(new[] { mApplication }, Directory.GetFileSystemEntries(Path.GetDirectoryName(mApplication)));
        }

        [Fact]
        public void UninstallRemovesClientsManifestsShortcutsAndFolders()
        {
            string makerIni = InstallFrameMaker("16.0", "[APIClients]\nOther=Standard, Other, other.dll, all\n");
            Run("install");
            Directory.CreateDirectory(Path.Combine(mInstall, "ePublisher Express", "Help"));
            Directory.CreateDirectory(Path.Combine(mInstall, "Helpers"));
            File.WriteAllText(Path.Combine(mInstall, "ePublisher Express", "app.exe.manifest"), "");

            Run("uninstall");

            Assert.Equal("[APIClients]\nOther=Standard, Other, other.dll, all\n", File.ReadAllText(makerIni));
            Assert.All(Shortcuts(), shortcut => Assert.False(File.Exists(shortcut)));
            Assert.False(Directory.Exists(Path.Combine(mFolder, "allusers", "SyveTia")));
            Assert.Equal(new[] { mApplication }, Directory.GetFileSystemEntries(Path.GetDirectoryName(mApplication)));
            Assert.Equal(new[] { "ePublisher Express" }, Directory.GetDirectories(mInstall).Select(Path.GetFileName));
            Assert.False(Directory.Exists(Path.Combine(mFolder, "tmp", "SyveTia")));
        }
    }
}
