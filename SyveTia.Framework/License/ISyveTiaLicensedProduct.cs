using System.Collections.Generic;

namespace SyveTia.License
{
    /// <summary>
    /// A licensed plug-in: what the licence check reads of it.
    /// </summary>
    public interface ISyveTiaLicensedProduct
    {
        ISyveTiaLicensedApplication Application { get; }

        string Checksum { get; }

        Dictionary<string, string> Configuration { get; }

        Dictionary<string, string> DefaultConfiguration { get; }

        bool EvaluationLicense { get; }

        string Name { get; }

        int PluginID { get; }

        int PluginVersion { get; }

        string ProductName { get; }

        bool TemporaryLicense { get; }
    }
}
