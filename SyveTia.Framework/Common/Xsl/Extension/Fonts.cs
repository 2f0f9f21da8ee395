namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: the installed fonts, registered under NameSpace.
    /// </summary>
    public class Fonts
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-Fonts";
    }
}
