namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: files and folders, registered under NameSpace.
    /// </summary>
    public class FileSystem
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-FileSystem";
    }
}
