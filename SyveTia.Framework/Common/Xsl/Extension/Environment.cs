namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: the process environment, registered under NameSpace.
    /// </summary>
    public class Environment
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-Environment";
    }
}
