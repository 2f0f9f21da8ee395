namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: unit conversions, registered under NameSpace.
    /// </summary>
    public class Units
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-Units";

        public static readonly Units Singleton = new Units();

        private Units()
        {
        }
    }
}
