/*
 * Wraps the FrameUtils client install and uninstall calls so that each runs only when the client
 * list file exists, swallowing any exception.
 */
using System.IO;

using SyveTia.Tools.FrameMaker;
using SyveTia.Common.Utilities;

namespace SyveTia.InstallerHelper
{
	public class FrameClientInstaller
	{
		public FrameClientInstaller()
		{
		}

		public static void InstallClients(string clientListFile)
		{
			try
			{
				if (File.Exists(clientListFile))
				{
					FrameUtils.InstallClients(clientListFile);
				}
			}
			catch
			{
			}
		}

		public static void UninstallClients(string clientListFile)
		{
			try
			{
				if (File.Exists(clientListFile))
				{
					FrameUtils.UninstallClients(clientListFile);
				}
			}
			catch
			{
			}
		}
	}
}
