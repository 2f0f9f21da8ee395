namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: search and replace of several strings at once, registered under NameSpace.
    /// </summary>
    public class MultiSearchReplaceExtension
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-MultiSearchReplace";
    }
}
