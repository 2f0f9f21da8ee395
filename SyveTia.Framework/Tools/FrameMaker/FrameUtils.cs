using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Win32;

namespace SyveTia.Tools.FrameMaker
{
    /// <summary>
    /// Connects the installed FrameMakers to SyveTia: each FrameMaker version is a registry key
    /// HKLM\SOFTWARE\Adobe\FrameMaker\&lt;version&gt; whose InstallPath names its folder, which holds
    /// its maker.ini; API clients are the entries of maker.ini's [APIClients] section.
    /// </summary>
    public static class FrameUtils
    {
        private const string FrameMakerKeyPath = @"SOFTWARE\Adobe\FrameMaker";
        private const string FDKConnectionsKeyPath = @"SOFTWARE\SyveTia\FrameMaker";
        private const string APIClientsSection = "[APIClients]";

        /// <summary>
        /// Writes the clients of the client list into the [APIClients] section of every installed
        /// FrameMaker's maker.ini, replacing entries of the same names. The client list is
        /// &lt;clients&gt;&lt;client name="..."&gt;maker.ini entry value&lt;/client&gt;...&lt;/clients&gt;.
        /// </summary>
        public static void InstallClients(string clientListFile)
        {
            WriteClients(ReadClientList(clientListFile), true);
        }

        /// <summary>
        /// Removes the clients of the client list from every installed FrameMaker's maker.ini.
        /// </summary>
        public static void UninstallClients(string clientListFile)
        {
            WriteClients(ReadClientList(clientListFile), false);
        }

        /// <summary>
        /// Records each installed FrameMaker (version, folder) under HKLM\SOFTWARE\SyveTia\FrameMaker,
        /// where ePublisher's FrameMaker adapter finds the FDK to connect to.
        /// </summary>
        public static void InitializeFDKConnections()
        {
            Dictionary<string, string> frameMakers = InstalledFrameMakers();
            if (frameMakers.Count > 0)
            {
                using (RegistryKey connectionsKey = Registry.LocalMachine.CreateSubKey(FDKConnectionsKeyPath))
                {
                    foreach (var frameMaker in frameMakers)
                    {
                        connectionsKey.SetValue(frameMaker.Key, frameMaker.Value);
                    }
                }
            }
        }

        // The installed FrameMakers' folders by version
        private static Dictionary<string, string> InstalledFrameMakers()
        {
            var frameMakers = new Dictionary<string, string>();
            using (RegistryKey frameMakerKey = Registry.LocalMachine.OpenSubKey(FrameMakerKeyPath))
            {
                foreach (string version in frameMakerKey == null ? new string[0] : frameMakerKey.GetSubKeyNames())
                {
                    using (RegistryKey versionKey = frameMakerKey.OpenSubKey(version))
                    {
                        string folder = versionKey.GetValue("InstallPath") as string;
                        if (!string.IsNullOrEmpty(folder))
                        {
                            frameMakers[version] = folder;
                        }
                    }
                }
            }
            return frameMakers;
        }

        // The client list's maker.ini entries by client name
        private static Dictionary<string, string> ReadClientList(string clientListFile)
        {
            var document = new XmlDocument();
            using (Stream stream = File.OpenRead(clientListFile))
            {
                document.Load(stream);
            }
            var clients = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlElement client in document.SelectNodes("/clients/client"))
            {
                clients[client.GetAttribute("name")] = client.InnerText.Trim();
            }
            return clients;
        }

        // Rewrites each maker.ini's [APIClients] section without the clients' entries, and with
        // them at its end when add is true (adding the section where it is missing)
        private static void WriteClients(Dictionary<string, string> clients, bool add)
        {
            foreach (string folder in InstalledFrameMakers().Values)
            {
                string makerIniPath = Path.Combine(folder, "maker.ini");
                if (!File.Exists(makerIniPath))
                {
                    continue;
                }

                var lines = new List<string>(File.ReadAllLines(makerIniPath));
                int section = lines.FindIndex(line => string.Equals(line.Trim(), APIClientsSection, StringComparison.OrdinalIgnoreCase));
                if (section < 0)
                {
                    if (!add)
                    {
                        continue;
                    }
                    lines.Add(APIClientsSection);
                    section = lines.Count - 1;
                }

                int end = section + 1;
                while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
                {
                    int equals = lines[end].IndexOf('=');
                    if (equals > 0 && clients.ContainsKey(lines[end].Substring(0, equals).Trim()))
                    {
                        lines.RemoveAt(end);
                    }
                    else
                    {
                        end++;
                    }
                }
                while (end > section + 1 && string.IsNullOrWhiteSpace(lines[end - 1]))
                {
                    end--;
                }

                if (add)
                {
                    lines.InsertRange(end, clients.Select(client => client.Key + "=" + client.Value));
                }
                File.WriteAllLines(makerIniPath, lines);
            }
        }
    }
}
