using System;

namespace SyveTia.Common.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: a transform's progress, registered under NameSpace for the time of
    /// one transform.
    /// </summary>
    public class Progress : IDisposable
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-Progress";

        /// <param name="progress">The request's progress</param>
        /// <param name="memoryThreshold">Bytes in use above which the transform is warned</param>
        /// <param name="verbose">True to report each step</param>
        /// <param name="renderInfo">The rendering stage</param>
        /// <param name="exslInfo">The EXSLT document stage</param>
        public Progress(IProgress progress, int memoryThreshold, bool verbose, StageInfo renderInfo, StageInfo exslInfo)
        {
        }

        /// <summary>
        /// Ends the transform's progress; it holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
