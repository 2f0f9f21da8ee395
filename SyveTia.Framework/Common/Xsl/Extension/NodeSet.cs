namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: node-set conversion, registered under NameSpace.
    /// </summary>
    public class NodeSet
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-NodeSet";
    }
}
