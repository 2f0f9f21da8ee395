namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: string functions, registered under NameSpace.
    /// </summary>
    public class StringUtilities
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-StringUtilities";

        public static readonly StringUtilities Singleton = new StringUtilities();

        private StringUtilities()
        {
        }
    }
}
