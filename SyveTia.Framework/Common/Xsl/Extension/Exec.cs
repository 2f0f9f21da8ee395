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
    }
}
