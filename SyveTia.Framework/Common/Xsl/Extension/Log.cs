namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: messages to the user's log, registered under NameSpace.
    /// </summary>
    public class Log
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-Log";
    }
}
