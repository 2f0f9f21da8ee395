using System.Collections.Generic;

namespace SyveTia.Tools.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: the adapter's configuration, registered under NameSpace.
    /// </summary>
    public class AdapterConfiguration
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-AdapterConfiguration";

        /// <param name="configuration">The adapter's settings by name</param>
        public AdapterConfiguration(Dictionary<string, string> configuration)
        {
        }
    }
}
