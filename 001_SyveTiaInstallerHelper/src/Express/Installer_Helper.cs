/*
 * Performs the installer's custom actions for ePublisher Express, chosen by a /action=
 * command-line argument: install, commit, rollback or uninstall. Main parses /name=value arguments
 * and dispatches to one action method, which builds paths from installPath and the fixed
 * directory, executable and shortcut names, then runs helper steps in a set order. Install stores
 * a machine ID, runs the HTML Help Workshop setup, registers FrameMaker clients and creates
 * shortcuts. Commit clears stale preference state and runs the application with --register.
 * Uninstall removes the client registration, shortcuts and directories. Most steps swallow their
 * own exceptions, so one failed step does not stop the rest.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Xml;

using SyveTia.Publish.Express;
using SyveTia.Common.Windows;
using SyveTia.Common.Windows.File;
using SyveTia.Common.Utilities;
using SyveTia.Common.Xml;
using System.Threading;
using Microsoft.Win32;

using SyveTia.Tools.FrameMaker;

namespace SyveTia.InstallerHelper.Express
{
	public class Installer_Helper
	{
		private static readonly string GlobalApplicationDirectoryName = "ePublisher Express";
		private static readonly string GlobalApplicationFileName = "SyveTia.ePublisherExpress.exe";
		/// <summary>
		/// Chosen by the bitness of this helper process, so install and uninstall find the same
		/// shortcut file only when both run with the same bitness; a 32-bit run, for example,
		/// creates and deletes "SyveTia ePublisher Express.lnk".
		/// </summary>
		private static readonly string GlobalApplicationShortcutName =
			Environment.Is64BitProcess ? "SyveTia ePublisher Express (64-bit).lnk" : "SyveTia ePublisher Express.lnk";

		[STAThread]
		static void Main(string[] args)
		{
			// With no arguments, or without both /action and /installPath, the process exits
			// having done nothing.
			if (args.Length > 0)
			{
				string action = ParseArgument(args, "action");
				string installPath = ParseArgument(args, "installPath");
				string quickLaunchCheckString = ParseArgument(args, "quickLaunchCheck");
				string desktopCheckString = ParseArgument(args, "desktopCheck");
				string silentString = ParseArgument(args, "silent");

				if ((!String.IsNullOrEmpty(action)) && (!String.IsNullOrEmpty(installPath)))
				{
					// A flag is true only for the exact value "1"; "true", "yes" or a missing
					// argument all give false.
					bool quickLaunchCheck = (quickLaunchCheckString == "1");
					bool desktopCheck = (desktopCheckString == "1");
					bool silent = (silentString == "1");

					// Action names match case-sensitively, and an unrecognised action falls
					// through so that nothing happens.
					switch (action)
					{
						case "install": Install(installPath, quickLaunchCheck, desktopCheck, silent); break;
						case "commit": Commit(installPath, silent); break;
						case "rollback": Rollback(installPath); break;
						case "uninstall": Uninstall(installPath, quickLaunchCheck, desktopCheck); break;
					}
				}
			}
		}


		/// <summary>
		/// RegisterMachineID is the one step here without its own try/catch, so if it throws, none
		/// of the later steps run and the exception leaves Main.
		/// </summary>
		private static void Install(string installPath, bool quickLaunchCheck, bool desktopCheck, bool silent)
		{
			string installApplicationDirectoryPath = Path.Combine(installPath, Installer_Helper.GlobalApplicationDirectoryName);
			string executablePath = Path.Combine(installApplicationDirectoryPath, Installer_Helper.GlobalApplicationFileName);

			RegisterMachineID();
			InstallHTMLHelpWorkshop(Path.Combine(installPath, "Helpers\\htmlhelp"), silent);
			InstallFrameClients(installPath);
			InitializeFDKConnections();
			AddStartMenuShortcut(installApplicationDirectoryPath, executablePath);
			AddQuickLaunchShortcut(installApplicationDirectoryPath, executablePath, quickLaunchCheck);
			AddDesktopShortcut(installApplicationDirectoryPath, executablePath, desktopCheck);
		}

		/// <summary>
		/// Steps run in order: stale preference files are removed, the SyveTia temp folder is
		/// cleared, the DefaultDirectoriesCreated preference is reset, the application registers
		/// itself and then, unless silent, the bundled syvetia.url is opened.
		/// </summary>
		private static void Commit(string installPath, bool silent)
		{
			string installApplicationDirectoryPath = Path.Combine(installPath, Installer_Helper.GlobalApplicationDirectoryName);
			string executablePath = Path.Combine(installApplicationDirectoryPath, Installer_Helper.GlobalApplicationFileName);
			Process RedstoneApplicationProcess;

			// Preferences folder for the first entry of PREVIOUS_VERSION_DIRECTORY_NAMES under the
			// local application data root; its parent folder is what SetPreferenceFalse searches,
			// across all entries.
			string basePathToPrefFolder =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                             RedstoneApplication.RELATIVE_APPLICATION_PREFERENCES_ROOT_PATH,
                             RedstoneApplication.PREVIOUS_VERSION_DIRECTORY_NAMES[0]);
			
			CleanUpTemporaryFiles(basePathToPrefFolder);
			RemoveDirectory(Path.Combine(Path.GetTempPath(), "SyveTia"));
			SetPreferenceFalse("General/DefaultDirectoriesCreated", Path.GetDirectoryName(basePathToPrefFolder));

			// If the executable is missing, registration is skipped without error.
			if(File.Exists(executablePath))
			{
                RedstoneApplicationProcess = new Process();
				RedstoneApplicationProcess.StartInfo.FileName = executablePath;
				RedstoneApplicationProcess.StartInfo.Arguments = "--register";

				if (silent)
				{
					RedstoneApplicationProcess.StartInfo.Arguments += " --silent";
				}

				RedstoneApplicationProcess.StartInfo.WorkingDirectory = installApplicationDirectoryPath;
				RedstoneApplicationProcess.Start();
                // Blocks until the registering run exits, so the URL below is opened only after
                // it.
                RedstoneApplicationProcess.WaitForExit();
			}

			if (!silent)
			{
				try
				{
					// Copied to the temp folder and opened from there; any failure, including a
					// missing syvetia.url, is ignored.
					string[] urlFile = File.ReadAllLines(Path.Combine(installApplicationDirectoryPath ,"syvetia.url"));
					string tempFile = Path.Combine(Path.GetTempPath(), "syvetia.url");
					File.WriteAllLines(tempFile, urlFile);
					if (File.Exists(tempFile))
					{
						Process.Start(tempFile);
					}
					File.Delete(tempFile);
				}
				catch { }
			}
		}

		/// <summary>
		/// Edits only the first Preferences.xml found while walking
		/// PREVIOUS_VERSION_DIRECTORY_NAMES in order, then returns, so later version folders are
		/// left alone. The match is a plain substring test on each line, not XML parsing.
		/// </summary>
		private static void SetPreferenceFalse(string name, string basePathToPrefFolder)
		{
			foreach (string versionDirectoryName in RedstoneApplication.PREVIOUS_VERSION_DIRECTORY_NAMES)
			{
				string fileLocation = Path.Combine(basePathToPrefFolder, versionDirectoryName, "Preferences.xml");
				if (fileLocation != "" && File.Exists(fileLocation))
				{
					string[] preferences = File.ReadAllLines(fileLocation);
					for (int i = 0; i < preferences.Length; i++)
					{
						// Example: a line holding General/DefaultDirectoriesCreated and the text
						// True is rewritten with False; every True on that line is replaced, and
						// only the first matching line changes. With no match the file is written
						// back unchanged.
						if (preferences[i].Contains(name))
						{
							preferences[i] = preferences[i].Replace("True", "False");
							break;
						}
					}
					File.WriteAllLines(fileLocation, preferences);
					return;
				}
			}
		}

		/// <summary>
		/// Reads basePathToPrefFolder\Preferences.xml as a preferences root holding property
		/// children and returns the text of the first property whose name attribute equals name.
		/// Returns null when the file does not exist. The file is opened with FileShare.Read, so
		/// other readers are not blocked.
		/// </summary>
		private static string GetPreference(string name, string basePathToPrefFolder)
		{
			string fileLocation = Path.Combine(basePathToPrefFolder, "Preferences.xml");
			string value = null;
			if (fileLocation != "" && File.Exists(fileLocation))
			{
				using (var fileStream = new FileStream(fileLocation, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					using (XmlTextReader xtr = new XmlTextReader(fileStream))
					{
						xtr.MoveToContent();
						xtr.ReadStartElement("preferences");
						xtr.MoveToContent();

						// Steps through sibling property elements one at a time until the name
						// attribute matches or the reader leaves the run of property elements.
						while (xtr.Name == "property" && xtr.GetAttribute("name") != name)
						{
							xtr.ReadToNextSibling("property");
						}

						value = xtr.ReadElementContentAsString();
						xtr.Close();
					}
				}
			}
			return value;
		}
		
		/// <summary>
		/// Removes only the Helpers, Adapters and application Help directories; shortcuts, registry
		/// values and FrameMaker client entries are left as they are.
		/// </summary>
		private static void Rollback(string installPath)
		{
			RemoveDirectories(installPath);
		}

		private static void Uninstall(string installPath, bool quickLaunchCheck, bool desktopCheck)
		{
			string installApplicationDirectoryPath = Path.Combine(installPath, Installer_Helper.GlobalApplicationDirectoryName);

			// Must run before RemoveDirectories, because it reads clientlist.xml from the Adapters
			// folder that RemoveDirectories deletes.
			RemoveFrameApiClientSection(installPath);
			RemoveManifestFiles(installApplicationDirectoryPath);
			RemoveStartMenuShortcut();
			// Quick Launch and desktop shortcuts are removed only when their flag is "1", matching
			// how Install decides to create them.
			RemoveQuickLaunchShortcut(quickLaunchCheck);
			RemoveDesktopShortcut(desktopCheck);
			RemoveDirectories(installPath);
			RemoveDirectory(Path.Combine(Path.GetTempPath(), "SyveTia"));
		}

		/// <summary>
		/// Deletes toolbar-wrp.pref and dockstate-wrp.pref if present; exceptions from File.Delete
		/// are not caught here and propagate out of Commit.
		/// </summary>
		private static void CleanUpTemporaryFiles(string basePathToPrefFolder)
		{
			string toolbar_wrp = Path.Combine(basePathToPrefFolder, "toolbar-wrp.pref");
			if (File.Exists(toolbar_wrp))
			{
				File.Delete(toolbar_wrp);
			}


			string dockstate_wrp = Path.Combine(basePathToPrefFolder, "dockstate-wrp.pref");
			if (File.Exists(dockstate_wrp))
			{
				File.Delete(dockstate_wrp);
			}
		}

		/// <summary>
		/// Returns the text after "/option=" in the first argument that starts with it, or an empty
		/// string. For example, option "silent" with the argument "/silent=1" gives "1", while a
		/// bare "/silent=" gives empty. The prefix test is case-sensitive.
		/// </summary>
		private static string ParseArgument(string[] args, string option)
		{
			string optionValue = String.Empty;
			string prefix = String.Format("/{0}=", option);

			foreach (string arg in args)
			{
				if (arg.StartsWith(prefix))
				{
					// did they enter a value for the option?
					if (prefix.Length >= arg.Length)
						break;

					optionValue = arg.Substring(prefix.Length);
					break;
				}
			}

			return optionValue;
		}

		/// <summary>
		/// Builds the shortcut folder under %ALLUSERSPROFILE% from only the leaf names of the
		/// current user's Start Menu and Programs folders; leaves "Start Menu" and "Programs" give
		/// %ALLUSERSPROFILE%\Start Menu\Programs\SyveTia\ePublisher Express. Existing shortcuts are
		/// deleted first so a rerun replaces them, and any exception silently abandons the
		/// remaining work.
		/// </summary>
		private static void AddStartMenuShortcut(string installApplicationDirectoryPath, string executablePath)
		{
			try
			{
				string readmePath = String.Empty;
				string readmeDirectoryPath = Path.Combine(installApplicationDirectoryPath, "Release Notes");
				if (Directory.Exists(readmeDirectoryPath))
				{
					// Only the first readme.txt found is used; without one, no Release Notes
					// shortcut is made.
					string[] readmeFilePaths = Directory.GetFiles(readmeDirectoryPath, "readme.txt");
					foreach (string readmeFilePath in readmeFilePaths)
					{
						readmePath = readmeFilePath;
						break;
					}
				}

				if (executablePath != String.Empty)
				{
					string allProgramsShortcutFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
					string allApplicationFolderPath = Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%");
					string startMenuFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
					string startMenuFolderName = Path.GetFileName(startMenuFolderPath);
					string programsFolderName = Path.GetFileName(allProgramsShortcutFolderPath);
					startMenuFolderPath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(allApplicationFolderPath, startMenuFolderName), programsFolderName), "SyveTia"), Installer_Helper.GlobalApplicationDirectoryName);

					if (!Directory.Exists(startMenuFolderPath))
					{
						Directory.CreateDirectory(startMenuFolderPath);
					}

					string executableFilePath = Path.Combine(startMenuFolderPath, Installer_Helper.GlobalApplicationShortcutName);
					string readmeFilePath = Path.Combine(startMenuFolderPath, "Release Notes.lnk");
					if (File.Exists(executableFilePath))
					{
						File.Delete(executableFilePath);
					}

					if (File.Exists(readmeFilePath))
					{
						File.Delete(readmeFilePath);
					}

					if (File.Exists(executablePath))
					{
						ShellShortcut executableShellShortcut = new ShellShortcut(executableFilePath);
						executableShellShortcut.Description = "";
						executableShellShortcut.Path = executablePath;
						executableShellShortcut.WorkingDirectory = Path.GetDirectoryName(executablePath);
						executableShellShortcut.Save();
					}

					if ((!String.IsNullOrEmpty(readmePath)) && File.Exists(readmePath))
					{
						ShellShortcut readmeShellShortcut = new ShellShortcut(readmeFilePath);
						readmeShellShortcut.Description = "";
						readmeShellShortcut.Path = readmePath;
						readmeShellShortcut.WorkingDirectory = Path.GetDirectoryName(readmePath);
						readmeShellShortcut.Save();
					}
				}
			}
			catch (Exception ex)
			{
			}
		}


		/// <summary>
		/// Writes into the current user's roaming Quick Launch folder, replacing any shortcut with
		/// the same name; nothing happens unless the flag is set and the executable exists.
		/// </summary>
		private static void AddQuickLaunchShortcut(string installApplicationDirectoryPath, string executablePath, bool quickLaunchCheck)
		{
			try
			{
				if ((quickLaunchCheck) && (File.Exists(executablePath)))
				{
					string quickLaunchFilePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft\\Internet Explorer\\Quick Launch"), Installer_Helper.GlobalApplicationShortcutName);

					if (File.Exists(quickLaunchFilePath))
					{
						File.Delete(quickLaunchFilePath);
					}

					ShellShortcut quickLaunchShellShortcut = new ShellShortcut(quickLaunchFilePath);
					quickLaunchShellShortcut.Description = "";
					quickLaunchShellShortcut.Path = executablePath;
					quickLaunchShellShortcut.WorkingDirectory = Path.GetDirectoryName(executablePath);
					quickLaunchShellShortcut.Save();
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Target is %ALLUSERSPROFILE% joined with the leaf name of the user's Desktop folder, the
		/// same composition RemoveDesktopShortcut uses, so both resolve to one path.
		/// </summary>
		private static void AddDesktopShortcut(string installApplicationDirectoryPath, string executablePath, bool desktopCheck)
		{
			try
			{
				if ((desktopCheck) && (File.Exists(executablePath)))
				{
					string desktopFilePath = String.Empty;
					string allApplicationFolderPath = Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%");
					string desktopFolderName = Path.GetFileName(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
					desktopFilePath = Path.Combine(Path.Combine(allApplicationFolderPath, desktopFolderName), Installer_Helper.GlobalApplicationShortcutName);

					if (File.Exists(desktopFilePath))
					{
						File.Delete(desktopFilePath);
					}
					ShellShortcut desktopShellShortcut = new ShellShortcut(desktopFilePath);
					desktopShellShortcut.Description = "";
					desktopShellShortcut.Path = executablePath;
					desktopShellShortcut.WorkingDirectory = Path.GetDirectoryName(executablePath);
					desktopShellShortcut.Save();
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// FrameClientInstaller already ignores a missing client list and its own errors; this
		/// catch covers anything that still escapes.
		/// </summary>
		private static void InstallFrameClients(string installPath)
		{
			try
			{
				FrameClientInstaller.InstallClients(Path.Combine(installPath, "Adapters\\FrameMaker\\clientlist.xml"));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Errors from FrameUtils are discarded so that shortcut creation still runs.
		/// </summary>
		private static void InitializeFDKConnections()
		{
			try
			{
				FrameUtils.InitializeFDKConnections();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes a new ID to HKLM\SOFTWARE\SyveTia as MachineID only when SystemUtil.MachineID is
		/// null or empty, so an existing ID survives a reinstall. If SOFTWARE cannot be opened and
		/// OpenSubKey returns null, nothing is stored.
		/// </summary>
		private static void RegisterMachineID()
		{
			string machineID = SystemUtil.MachineID;

			if (string.IsNullOrEmpty(machineID))
			{
				machineID = SystemUtil.GenerateID();
				using (RegistryKey softwareKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree))
				{
					if (softwareKey != null)
					{
						using (RegistryKey syveTiaKey = softwareKey.OpenSubKey("SyveTia"))
						{
							if (syveTiaKey == null)
							{
								// The handle opened just above is read-only, so the key is created
								// here and reopened below with write access before the value is
								// set.
								softwareKey.CreateSubKey("SyveTia").Close();
							}
						}
						using (RegistryKey machineKey = softwareKey.OpenSubKey("SyveTia", RegistryKeyPermissionCheck.ReadWriteSubTree))
						{
							machineKey.SetValue("MachineID", machineID);
						}
					}
				}
			}
		}


		/// <summary>
		/// Treats HTML Help Workshop as installed when its Uninstall entry in the 32-bit registry
		/// view has an UninstallString value. Otherwise it runs htmlhelp.EXE from
		/// htmlHelpDirectoryPath with the Program Files (x86) HTML Help Workshop folder as target,
		/// and waits for it to exit. All errors are swallowed.
		/// </summary>
		private static void InstallHTMLHelpWorkshop(string htmlHelpDirectoryPath, bool silent)
		{
			try
			{
				bool htmlHelpWorkShopInstalled = false;

				using (RegistryKey localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
				using (RegistryKey uninstallKey = localMachineKey.OpenSubKey(@"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\HTML Help Workshop"))
				{
					object uninstallString = null;
					if (uninstallKey != null)
					{
						uninstallString = uninstallKey.GetValue("UninstallString");
					}

					htmlHelpWorkShopInstalled = uninstallString != null;
				}

				if (!htmlHelpWorkShopInstalled)
				{
					Process htmlHelpProcess = new Process();

					htmlHelpProcess.StartInfo.FileName = "htmlhelp.EXE";
					string command = "\"/T:" + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "HTML Help Workshop") + "\" /C /Q";

					htmlHelpProcess.StartInfo.Arguments = command;

					htmlHelpProcess.StartInfo.WorkingDirectory = htmlHelpDirectoryPath;
					htmlHelpProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
					htmlHelpProcess.Start();


					// Give some time for htmlhelp.exe to start and create its main window.
					IntPtr handle = IntPtr.Zero;
					// Polls up to 20 times, 100 ms apart, so at most about 2 seconds pass before
					// giving up on bringing the window forward; the wait for exit below happens
					// either way.
					for (int i = 0; (handle == IntPtr.Zero) && (i < 20); ++i)
					{
						try
						{
							handle = htmlHelpProcess.MainWindowHandle;
						}
						catch { }

						if (handle == IntPtr.Zero)
							Thread.Sleep(100);
					}

					if (handle != IntPtr.Zero)
					{
						// Bring this window to the foreground and make it active.
						User32.SetForegroundWindow(handle);
					}
					htmlHelpProcess.WaitForExit();
				}
			}
			catch { }
		}


		private static void RemoveFrameApiClientSection(string installPath)
		{
			try
			{
				FrameClientInstaller.UninstallClients(Path.Combine(installPath, "Adapters\\FrameMaker\\clientlist.xml"));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Deletes *.manifest files in the folder, then recurses depth first into each
		/// subdirectory. An error ends that level's work silently, while its caller carries on with
		/// the next sibling folder.
		/// </summary>
		private static void RemoveManifestFiles(string installApplicationDirectoryPath)
		{
			try
			{
				string[] manifestFiles = Directory.GetFiles(installApplicationDirectoryPath, "*.manifest");
				foreach (string manifestFile in manifestFiles)
				{
					File.Delete(manifestFile);
				}

				string[] directories = Directory.GetDirectories(installApplicationDirectoryPath);
				foreach (string directory in directories)
				{
					RemoveManifestFiles(directory);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Recomputes the same folder path as AddStartMenuShortcut and deletes both shortcuts. It
		/// removes the application folder with all its contents once no .lnk files remain, then
		/// deletes the parent SyveTia folder if it has no subdirectories left.
		/// </summary>
		private static void RemoveStartMenuShortcut()
		{
			try
			{
				string allProgramsShortcutFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
				string allApplicationFolderPath = Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%");
				string startMenuFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu);
				string startMenuFolderName = Path.GetFileName(startMenuFolderPath);
				string programsFolderName = Path.GetFileName(allProgramsShortcutFolderPath);
				startMenuFolderPath = Path.Combine(Path.Combine(Path.Combine(Path.Combine(allApplicationFolderPath, startMenuFolderName), programsFolderName), "SyveTia"), Installer_Helper.GlobalApplicationDirectoryName);
				string startMenuFilePath = Path.Combine(startMenuFolderPath, Installer_Helper.GlobalApplicationShortcutName);
				if (File.Exists(startMenuFilePath))
				{
					File.Delete(startMenuFilePath);
				}

				string readmeFilePath = Path.Combine(startMenuFolderPath, "Release Notes.lnk");
				if (File.Exists(readmeFilePath))
				{
					File.Delete(readmeFilePath);
				}

				if (Directory.Exists(startMenuFolderPath) && (Directory.GetFiles(startMenuFolderPath, "*.lnk").Length == 0))
				{
					Directory.Delete(startMenuFolderPath, true);
				}

				if (Directory.GetDirectories(Path.Combine(startMenuFolderPath, "..")).Length == 0)
				{
					// A non-recursive delete: if loose files remain in the parent, the call
					// throws, the exception is swallowed and the folder stays.
					Directory.Delete(Path.Combine(startMenuFolderPath, ".."), false);
				}
			}
			catch (Exception ex)
			{
			}
		}

		private static void RemoveQuickLaunchShortcut(bool quickLaunchCheck)
		{
			if (quickLaunchCheck)
			{
				try
				{
					// Enumerates every .lnk in Quick Launch and deletes the one whose file name
					// matches the shortcut name, ignoring case.
					string[] quickLaunchFilePaths = Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft\\Internet Explorer\\Quick Launch"), "*.lnk");
					foreach (string quickLaunchFilePath in quickLaunchFilePaths)
					{
						if (String.Compare(Path.GetFileName(quickLaunchFilePath), Installer_Helper.GlobalApplicationShortcutName, StringComparison.OrdinalIgnoreCase) == 0)
						{
							File.Delete(quickLaunchFilePath);
						}
					}
				}
				catch (Exception ex)
				{
				}
			}
		}

		private static void RemoveDesktopShortcut(bool desktopCheck)
		{
			if (desktopCheck)
			{
				try
				{
					string desktopFilePath = String.Empty;
					string allApplicationFolderPath = Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%");
					string desktopFolderName = Path.GetFileName(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
					desktopFilePath = Path.Combine(Path.Combine(allApplicationFolderPath, desktopFolderName), Installer_Helper.GlobalApplicationShortcutName);
					if (File.Exists(desktopFilePath))
					{
						File.Delete(desktopFilePath);
					}
				}
				catch (Exception ex)
				{
				}
			}
		}

		/// <summary>
		/// Each removal is independent, so a failure in one still lets the others run.
		/// </summary>
		private static void RemoveDirectories(string installPath)
		{
			RemoveDirectory(Path.Combine(installPath, "Helpers"));
			RemoveDirectory(Path.Combine(installPath, "Adapters"));
			RemoveDirectory(Path.Combine(Path.Combine(installPath, Installer_Helper.GlobalApplicationDirectoryName), "Help"));
		}

		/// <summary>
		/// Deletes recursively; an exception part-way through is ignored and can leave the
		/// directory partly removed.
		/// </summary>
		private static void RemoveDirectory(string directoryPath)
		{
			try
			{
				if (Directory.Exists(directoryPath))
				{
					Directory.Delete(directoryPath, true);
				}
			}
			catch
			{
			}
		}
	}
}
