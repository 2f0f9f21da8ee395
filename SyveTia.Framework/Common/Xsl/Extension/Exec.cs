using System.Diagnostics;

namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: runs programs from a transform, registered under NameSpace.
    /// </summary>
    public class Exec
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-Exec";

        /// <param name="progress">The request's progress, whose Abort stops a running program; may be null</param>
        /// <param name="workingDirectoryPath">The folder that programs run in</param>
        /// <param name="timeoutInSeconds">How long a program may run</param>
        public Exec(IProgress progress, string workingDirectoryPath, long timeoutInSeconds)
        {
        }

        /// <summary>
        /// Sets up a helper program's start: no shell, no window, its standard input, output and
        /// error redirected to the caller.
        /// </summary>
        public static void SetProcessStartInfo(ProcessStartInfo startInfo)
        {
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
        }
    }
}
