/*
 * Runs as an installer helper that puts the Word global template into Word's global startup folder
 * on install, removes it on uninstall, and deletes the Help subfolder on rollback and uninstall.
 * Main reads "/name=value" arguments, dispatches to one action, and turns the outcome into the
 * process exit code, although several paths end the process early through Exit. Before the startup
 * folder is touched, running WINWORD processes are checked and a modal prompt asks the user to
 * close Word. The global startup folder comes from the registry's open command for Word documents,
 * while the per-user startup folder is read by starting Word through COM, reading StartupPath and
 * quitting it.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.Office.Interop.Word;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;

namespace wwMenu_Helper
{
    public class Installer_Helper
    {
        private static readonly string GlobalApplicationDirectoryName = "Transit";  // Name of the Global application directory created in the Program Files directory.
        private static readonly string GlobalApplicationFileName = "transit.dotm";  // Name of the application file.

        /// <summary>
        /// Numeric values become the process exit code: 0 success, 1 incomplete (missing arguments,
        /// user cancelled or menu not requested), 2 on an exception.
        /// </summary>
        enum ExitCode
        {
            Success = 0,
            Incomplete = 1,
            Error = 2,
        }

        [STAThread]
        private static void Main(string[] args)
        {
            // Defaults to Incomplete, so running with no arguments, or without both action and
            // installPath, exits with 1.
            ExitCode code = ExitCode.Incomplete;

            try
            {
                if (args.Length > 0)
                {
                    string action               = ParseArgument(args, "action");
                    string installPath          = ParseArgument(args, "installPath");
                    string ePubInstallArg       = ParseArgument(args, "ePubInstall");
                    string installMenuArg       = ParseArgument(args, "installMenu");

                    // Both action and installPath must be non-empty. An action other than the
                    // three cases matches nothing and still reaches Success, because the switch
                    // has no default.
                    if ((!string.IsNullOrEmpty(action)) && (!string.IsNullOrEmpty(installPath)))
                    {
                        bool ePubInstall        = string.Equals(ePubInstallArg, "1");
                        bool installMenu        = string.Equals(installMenuArg, "1");

                        switch (action)
                        {
                            case "install":     Install(installPath, ePubInstall, installMenu);   break;
                            case "rollback":    Rollback(installPath);                            break;
                            case "uninstall":   Uninstall(installPath);                           break;
                        }

                        // Reached only when the action returns normally; Install and Uninstall may
                        // already have ended the process through Exit with Incomplete or Error.
                        code = ExitCode.Success;
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception escaping an action maps to exit code 2.
                code = ExitCode.Error;
            }

            // Environment.Exit is used so the exit code reaches the process that launched this
            // helper.
            Environment.Exit((int)code);
        }

        private static void Install(string installPath, bool ePubInstall, bool installMenu)
        {
            string installApplicationDirectoryPath = Path.Combine(installPath, GlobalApplicationDirectoryName);

            // The menu is installed unless this is an ePub install without the menu: ePubInstall
            // false always proceeds, ePubInstall true proceeds only with installMenu true, and
            // ePubInstall true with installMenu false exits Incomplete.
            if (((ePubInstall && installMenu) || (!ePubInstall)))
            {
                // When Word is running, OpenWordSessionCheck returns OK only if the user pressed
                // OK and no WINWORD process remained at its next check; anything else exits
                // Incomplete.
                if ((!IsProcessRunning("WINWORD")) || OpenWordSessionCheck(true) == DialogResult.OK)
                {
                    string wwMenuSourceFile         = Path.Combine(installApplicationDirectoryPath, GlobalApplicationFileName);
                    string wwMenuDestinationFile    = string.Empty;

                    // If Word is running again at this point, nothing is copied and the method
                    // returns normally, so Main still reports Success.
                    if (!(IsProcessRunning("WINWORD")))
                    {
                        // Returns an empty string when the registry lookup fails, in which case
                        // Directory.Exists is false and nothing is removed or copied.
                        string wordStartupDirectoryPath = WordGlobalStartupPath();

                        if (Directory.Exists(wordStartupDirectoryPath))
                        {
                            wwMenuDestinationFile = Path.Combine(wordStartupDirectoryPath, GlobalApplicationFileName);

                            // Deleting the current and legacy file names first means the copy
                            // below starts from a folder free of older menu files.
                            RemoveLegacyMenuFiles(wordStartupDirectoryPath);

                            // This call starts and quits Word through COM and then waits until no
                            // WINWORD process remains, so it must come before the copy, which
                            // refuses to run while Word is running.
                            string userStartupDirectoryPath = DetermineUserStartupDirectory();

                            if (userStartupDirectoryPath != null)
                            {
                                RemoveLegacyMenuFiles(userStartupDirectoryPath);
                            }

                            // Overwrites any file already at the destination.
                            CopyNewMenu(wwMenuSourceFile, wwMenuDestinationFile, installApplicationDirectoryPath);
                        }
                    }
                }
                else
                {
                    Exit(ExitCode.Incomplete);
                }
            }
            else
            {
                Exit(ExitCode.Incomplete);
            }
        }

        private static void Commit(string installPath, bool ePubInstall, bool installMenu)
        {
        }

        /// <summary>
        /// Only the Help subfolder under the Transit directory is removed; startup folder files are
        /// left untouched.
        /// </summary>
        private static void Rollback(string installPath)
        {
            RemoveDirectories(installPath);
        }

        private static void Uninstall(string installPath)
        {
            string installApplicationDirectoryPath = Path.Combine(installPath, GlobalApplicationDirectoryName);

            // Runs before the Word check, so manifest files are removed even if the user later
            // cancels and the process exits.
            RemoveManifestFiles(installApplicationDirectoryPath);

            if (!IsProcessRunning("WINWORD") || OpenWordSessionCheck(false) == DialogResult.OK)
            {
                string wordStartupDirectoryPath = WordGlobalStartupPath();

                string wwMenuDestinationFile = string.Empty;

                if (Directory.Exists(wordStartupDirectoryPath))
                {
                    foreach (string filePath in Directory.GetFiles(wordStartupDirectoryPath))
                    {
                        // Matches when the first "transit" in the lower-cased path lies after the
                        // last backslash, i.e. inside the file name. For
                        // "...\STARTUP\Transit.dotm" it matches; for a name without "transit",
                        // IndexOf returns -1 and it does not. Only the first match is taken.
                        if (filePath.ToLower().IndexOf("transit") > filePath.LastIndexOf("\\"))
                        {
                            wwMenuDestinationFile = filePath;

                            break;
                        }
                    }
                }

                if (wwMenuDestinationFile != string.Empty)
                {
                    FileAttributes fileAttributes = File.GetAttributes(wwMenuDestinationFile);

                    // File.Delete fails on read-only files, so the flag is cleared first.
                    // Subtraction is valid here because the bit is known to be set.
                    if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fileAttributes -= FileAttributes.ReadOnly;

                        File.SetAttributes(wwMenuDestinationFile, fileAttributes);
                    }

                    File.Delete(wwMenuDestinationFile);
                }
            }
            else
            {
                // Exit ends the process here, so RemoveDirectories below is not reached when the
                // user cancels.
                Exit(ExitCode.Incomplete);
            }

            RemoveDirectories(installPath);
        }

        /// <summary>
        /// Terminates the process immediately; no code after a call to this method runs in the
        /// caller.
        /// </summary>
        private static void Exit(ExitCode exitCode)
        {
            Environment.Exit((int)exitCode);
        }

        /// <summary>
        /// Returns the text after "/option=" from the first argument starting with that prefix,
        /// using a case-sensitive match. For "/action=install" and option "action" it returns
        /// "install"; "/action=" or a missing argument gives an empty string.
        /// </summary>
        private static string ParseArgument(string[] args, string option)
        {
            string argParameter = string.Empty;

            string prefix = string.Format("/{0}=", option);

            foreach (string arg in args)
            {
                if (arg.StartsWith(prefix))    // Start of string match.
                {
                    if (prefix.Length >= arg.Length)
                    {
                        break;
                    }

                    argParameter = arg.Substring(prefix.Length);

                    break;
                }
            }

            return argParameter;
        }

        /// <summary>
        /// Matches by process name without ".exe". Each Process object is disposed, and only
        /// whether any were found is returned.
        /// </summary>
        private static bool IsProcessRunning(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);

            bool processRunning = processes.Length > 0;

            for (int index = 0; index < processes.Length; index++)
            {
                processes[index].Dispose();
            }

            return processRunning;
        }

        /// <summary>
        /// Exits the process with Error if the copy throws, so a failed copy never reports Success.
        /// </summary>
        private static void CopyNewMenu(string wwMenuSourceFile,
                                        string wwMenuDestinationFile,
                                        string installApplicationDirectoryPath)
        {
            try
            {
                /*
                 * Note the Word processing is checked for. Should one of the Word processes be
                 * running then copying the file will fail with an exception. Say if an unsaved
                 * document is open in Word. In another process another Word document is opened.
                 * This second process was killed off. The first process is save and the autosaved
                 * copy of the original document is opened. At this moment the Word menu installer
                 * is run. The fact that the menu installer was run while Word is running could
                 * cause odd behaviour.
                 */
                if ((File.Exists(wwMenuSourceFile)) && (!IsProcessRunning("WINWORD")))
                {
                    File.Copy(wwMenuSourceFile, wwMenuDestinationFile, true);
                }
            }
            catch (Exception ex)
            {
                Exit(ExitCode.Error);
            }
        }

        /// <summary>
        /// Returns null if Word cannot be created through COM or any step throws, and the caller
        /// then skips the per-user cleanup.
        /// </summary>
        private static string DetermineUserStartupDirectory()
        {
            string startupDirectoryPath = null;

            try
            {
                Type type       = Marshal.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046"));      // Microsoft Word Application CLSId.

                _Application wordApp = (_Application)Activator.CreateInstance(type);

                startupDirectoryPath = wordApp.StartupPath;

                object save = Type.Missing;

                // Type.Missing is passed for all three optional Quit parameters, leaving them to
                // Word's defaults.
                wordApp.Quit(ref save, ref save, ref save);

                // Polls every 100 ms until no WINWORD process at all remains, including instances
                // not started here, so this blocks for as long as any Word process stays open.
                while (IsProcessRunning("WINWORD"))
                {
                    Thread.Sleep(100);
                }
            }
            catch(Exception ex)
            {
            }
            
            return startupDirectoryPath;
        }

        /// <summary>
        /// Deletes the four fixed file names below, compared case-insensitively, from one folder.
        /// Each deletion has its own try, so a locked file does not stop the remaining ones.
        /// </summary>
        private static void RemoveLegacyMenuFiles(string startupDirectoryPath)
        {
            try
            {
                if (Directory.Exists(startupDirectoryPath))
                {
                    foreach (string filePath in Directory.GetFiles(startupDirectoryPath))       // Enumerate legacy files.
                    {
                        //
                        // Remove legacy Word start up files. Use a case insensitive compare because
                        // the shipped menu file name case is inconsistent.
                        //

                        string fileRemovePath = string.Empty;

                        if (string.Compare(Path.GetFileName(filePath), GlobalApplicationFileName, true) == 0)
                        {
                            fileRemovePath = filePath;
                        }
                        else
                        if (string.Compare(Path.GetFileName(filePath), "transit.dot", true) == 0)
                        {
                            fileRemovePath = filePath;
                        }
                        else
                        if (string.Compare(Path.GetFileName(filePath), "syvetia.dot", true) == 0)
                        {
                            fileRemovePath = filePath;
                        }
                        else
                        if (string.Compare(Path.GetFileName(filePath), "syvetia.dll", true) == 0)
                        {
                            fileRemovePath = filePath;
                        }

                        if (fileRemovePath != string.Empty)
                        {
                            try
                            {
                                FileAttributes fileAttributes = File.GetAttributes(fileRemovePath);     // Remove read only if set.

                                if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                                {
                                    fileAttributes -= FileAttributes.ReadOnly;

                                    File.SetAttributes(fileRemovePath, fileAttributes);
                                }

                                File.Delete(fileRemovePath);
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Shows a fixed-size modal prompt until Word is closed or the user cancels. Starts as
        /// Cancel, so any exception while building or showing the form gives Cancel.
        /// </summary>
        private static DialogResult OpenWordSessionCheck(bool install)
        {
            DialogResult dialogResult = DialogResult.Cancel; 

            try
            {
                using (Form dialogForm = new Form())
                {
                    string question = string.Empty;
                    string caption = string.Empty;

                    if (install)
                    {
                        question = "Please close all running sessions of Microsoft Word.  Also, close Microsoft Outlook\n" +
                                   "if it is set to use Microsoft Word to edit emails.\n\n" +
                                   "Press OK to continue installation after closing all Microsoft Word sessions.\n" +
                                   "Press Cancel to continue installation without closing Microsoft Word.\n\n\n\n" +
                                   "Note: The SyveTia Transit menu will not be available in Word if Cancel is pressed.";

                        caption = "SyveTia Transit Installer";
                    }
                    else
                    {
                        question = "Please close all running sessions of Microsoft Word.  Also, close Microsoft Outlook\n" +
                                        "if it is set to use Microsoft Word to edit emails.\n\n" +
                                        "Press OK to continue uninstallation after closing all Microsoft Word sessions.\n" +
                                        "Press Cancel to continue uninstallation without closing Microsoft Word.\n\n\n\n" +
                                        "Note: The SyveTia Transit menu will not be removed from Word if Cancel is pressed.";

                        caption = "SyveTia Transit Uninstaller";
                    }

                    dialogForm.Text = caption;
                    dialogForm.Width = 450;
                    dialogForm.Height = 210;

                    dialogForm.MaximizeBox = false;
                    dialogForm.MinimizeBox = false;
                    dialogForm.FormBorderStyle = FormBorderStyle.FixedDialog;

                    dialogForm.WindowState = FormWindowState.Normal;
                    dialogForm.StartPosition = FormStartPosition.CenterScreen;

                    Label textLabel = new Label();
                    textLabel.Width = 440;
                    textLabel.Height = 125;
                    textLabel.Left = 10;
                    textLabel.Text = question;
                    textLabel.Top = 10;

                    Button cancelButton = new Button();
                    cancelButton.Enabled = true;
                    cancelButton.Text = "Cancel";
                    cancelButton.Click += new EventHandler(cancel_Click);
                    cancelButton.TabIndex = 1;
                    // Right-aligns both buttons. With the default button width of 75, Cancel sits
                    // at 450 - 75 - 20 = 355 and OK at 450 - 75 - 75 - 40 = 260.
                    cancelButton.Left = dialogForm.Width - cancelButton.Width - 20;
                    cancelButton.Top = textLabel.Top + textLabel.Height + 10;

                    Button confirmButton = new Button();
                    confirmButton.Enabled = true;
                    confirmButton.Text = "OK";
                    confirmButton.Click += new EventHandler(okay_Click);
                    confirmButton.TabIndex = 0;
                    confirmButton.Left = dialogForm.Width - cancelButton.Width - confirmButton.Width - 40;
                    confirmButton.Top = textLabel.Top + textLabel.Height + 10;

                    dialogForm.Controls.Add(textLabel);
                    dialogForm.Controls.Add(cancelButton);
                    dialogForm.Controls.Add(confirmButton);

                    // After OK, Word is checked again and the same form is shown again while any
                    // WINWORD process remains. Closing the window with its close box sets Cancel,
                    // so that ends the loop like the Cancel button.
                    while (IsProcessRunning("WINWORD"))
                    {
                        dialogForm.BringToFront();
                        dialogForm.Focus();
                        dialogForm.ShowDialog();

                        if (dialogForm.DialogResult == DialogResult.Cancel)
                        {
                            break;
                        }
                    }

                    // Read after the loop, so OK here means the last press was OK and no Word
                    // process was found on the recheck.
                    dialogResult = dialogForm.DialogResult;
                }
            }
            catch (Exception ex)
            {
            }

            return dialogResult;
        }

        /// <summary>
        /// Finds the form through the button's Parent, sets Cancel and closes it, which makes
        /// ShowDialog return.
        /// </summary>
        private static void cancel_Click(object sender, EventArgs e)
        {
            try
            {
                Form senderForm = (Form)(sender as Button).Parent;
                senderForm.DialogResult = DialogResult.Cancel;
                senderForm.Close();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same as cancel_Click but sets OK, which lets the loop in OpenWordSessionCheck recheck
        /// for Word.
        /// </summary>
        private static void okay_Click(object sender, EventArgs e)
        {
            try
            {
                Form senderForm = (Form)(sender as Button).Parent;
                senderForm.DialogResult = DialogResult.OK;
                senderForm.Close();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Deletes "*.manifest" files in the folder and, recursively, in every subfolder. Any
        /// exception, such as a missing folder, silently stops the rest of that level.
        /// </summary>
        private static void RemoveManifestFiles(string installApplicationDirectoryPath)
        {
            try
            {
                foreach (string manifestFilePath in Directory.GetFiles(installApplicationDirectoryPath, "*.manifest"))
                {
                    File.Delete(manifestFilePath);
                }

                foreach (string subFolderPath in Directory.GetDirectories(installApplicationDirectoryPath))
                {
                    RemoveManifestFiles(subFolderPath);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only the Help subfolder of the Transit directory is deleted, recursively; the Transit
        /// directory itself stays.
        /// </summary>
        private static void RemoveDirectories(string installPath)
        {
            string installApplicationDirectoryPath = Path.Combine(installPath, GlobalApplicationDirectoryName);
            string installApplicationHelpDirectoryPath = Path.Combine(installApplicationDirectoryPath, "Help");

            RemoveDirectory(installApplicationHelpDirectoryPath);
        }
        /// <summary>
        /// Errors such as files in use are ignored, so the caller always continues.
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

        /// <summary>
        /// Reads the default value of HKCR\Word.Document\CurVer to get the current document ProgID,
        /// then that ProgID's shell\Open\command default value, takes the executable path between
        /// the first pair of double quotes, and appends STARTUP to its directory. Returns an empty
        /// string if the command is not quoted or a key is missing, because the resulting exception
        /// is caught.
        /// </summary>
        private static string WordGlobalStartupPath()
        {
            string wordGlobalStartupPath = string.Empty;

            try
            {
                using (RegistryKey subKey = Registry.ClassesRoot.OpenSubKey(@"Word.Document\CurVer"))
                {
                    string curVerKeyValue   = subKey.GetValue(null).ToString();                             // Get the value of the default key.
                    string wordExeValuePath = string.Format(@"{0}\shell\Open\command", curVerKeyValue);     // Build the Word.exe key path.

                    using (RegistryKey wordExeKey = Registry.ClassesRoot.OpenSubKey(wordExeValuePath))
                    {
                        string wordExePath = wordExeKey.GetValue(null).ToString();                          // Get the value of the default key.

                        if (!string.IsNullOrEmpty(wordExePath))
                        {
                            int firstQuote = wordExePath.IndexOf('"');

                            if ((firstQuote >= 0) && ((firstQuote + 1) < wordExePath.Length))
                            {
                                int secondQuote = wordExePath.IndexOf('"', firstQuote + 1);

                                // The Substring length (secondQuote - 1) - firstQuote keeps only
                                // the characters strictly between the quotes: with quotes at 0 and
                                // 10 it takes Substring(1, 9), indices 1 to 9.
                                if (secondQuote > 0)
                                {
                                    // Quotes found at second quote next character will be a double quote and then trailing command text.
                                    wordGlobalStartupPath = Path.Combine(Path.GetDirectoryName(wordExePath.Substring(firstQuote + 1, (secondQuote - 1) - firstQuote)), "STARTUP");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return wordGlobalStartupPath;
        }
    }
}
