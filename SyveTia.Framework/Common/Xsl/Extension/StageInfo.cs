namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: information about a transform stage, registered under NameSpace.
    /// </summary>
    public class StageInfo
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-StageInfo";
    }
}
