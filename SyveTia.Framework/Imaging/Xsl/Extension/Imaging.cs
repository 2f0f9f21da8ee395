using System.Xml.XPath;

namespace SyveTia.Imaging.Xsl.Extension
{
    /// <summary>
    /// XSLT extension object: image functions, registered under NameSpace.
    /// </summary>
    public class Imaging
    {
        public static readonly string NameSpace = "urn:SyveTia-XSLT-Extension-Imaging";

        /// <param name="evaluationDocument">The document that evaluation copies stamp on images</param>
        /// <param name="runIfEvaluationOnly">True when the application runs as an evaluation copy</param>
        public Imaging(XPathDocument evaluationDocument, bool runIfEvaluationOnly)
        {
        }
    }
}
