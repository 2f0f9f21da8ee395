using SyveTia.Common;

namespace SyveTia.License
{
    /// <summary>
    /// The hosting application, as far as licensing goes.
    /// </summary>
    public interface ISyveTiaLicensedApplication : ISyveTiaApplication
    {
        /// <summary>
        /// True when the application runs without a licence, as an evaluation copy.
        /// </summary>
        bool EvaluationOnly();
    }
}
