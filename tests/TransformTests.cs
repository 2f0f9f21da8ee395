/*
 * Runs wwtransform.exe on XSLT and XML files written into a per-class temp folder and checks the
 * output file, the printed text and the exit codes. Write creates a file and returns its path, and
 * Run starts the tool under mono with no extra environment. The cases cover a successful transform
 * that uses an imported stylesheet and two document parameters, a stylesheet whose XPath
 * expression does not compile, and a call with three arguments instead of four.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace SyveTia.Tests
{
    public class TransformTests
    {
        private readonly string mFolder = Programs.NewFolder();

        private string Write(string name, string text)
        {
            string path = Path.Combine(mFolder, name);
            File.WriteAllText(path, text);
            return path;
        }

        private int Run(string arguments, out string output)
        {
            return Programs.Mono("wwtransform.exe", arguments, new Dictionary<string, string>(), out output);
        }

        [Fact]
        public void TransformWritesOutputWithDocumentParameters()
        {
            // This file is written under the relative name that t.xsl imports, so the href
            // resolves in the same folder and supplies the $items variable.
            Write("items.xsl", "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:variable name='items' select='count(//item)'/></xsl:stylesheet>");
            string xsl = Write("t.xsl", @"<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>
  <xsl:import href='items.xsl'/>
  <xsl:param name='ParameterDocumentPath'/>
  <xsl:param name='ParameterOriginalDocumentPath'/>
  <xsl:template match='/'>
    <out items='{$items}' document='{$ParameterDocumentPath}' original='{$ParameterOriginalDocumentPath}'/>
  </xsl:template>
</xsl:stylesheet>");
            string xml = Write("in.xml", "<list><item/><item/></list>");
            string output = Path.Combine(mFolder, "out.xml");

            // The xml path is expected to fill ParameterDocumentPath, and the fourth argument,
            // passed as is, fills ParameterOriginalDocumentPath.
            Assert.Equal(0, Run($"\"{xsl}\" \"{xml}\" \"{output}\" original.doc", out string printed));

            // EndsWith allows an XML declaration before the element, and the two item elements
            // make count(//item) equal 2.
            Assert.EndsWith($"<out items=\"2\" document=\"{xml}\" original=\"original.doc\" />", File.ReadAllText(output));
        }

        [Fact]
        public void BrokenTransformPrintsUsageAndErrors()
        {
            string xsl = Write("bad.xsl", "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:template match='/'><xsl:value-of select='1 +'/></xsl:template></xsl:stylesheet>");
            string xml = Write("in.xml", "<list/>");

            // Exit code 2 marks a failed transform, unlike 1 for bad arguments. The printed text
            // must hold both the usage line and the expression that failed.
            Assert.Equal(2, Run($"\"{xsl}\" \"{xml}\" \"{Path.Combine(mFolder, "out.xml")}\" original.doc", out string printed));

            Assert.Contains("Usage:", printed);
            Assert.Contains("1 +", printed);
        }

        [Fact]
        public void TooFewArgumentsPrintUsage()
        {
            // Three arguments are one short of the four that the usage line lists, which gives
            // exit code 1.
            Assert.Equal(1, Run("a.xsl in.xml out.xml", out string printed));

            Assert.Contains("wwtransform.exe <transform-path> <xml-path> <output-path> <original-document-path>", printed);
        }
    }
}
