namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: zip archives, registered under NameSpace.
    /// </summary>
    public class ZipExtension
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-Zip";
    }
}
