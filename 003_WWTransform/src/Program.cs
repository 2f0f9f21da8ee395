/*
 * Runs an XSLT stylesheet from the command line. It takes four paths, compiles the stylesheet with
 * document() and embedded script enabled, and streams the input XML through it into the output
 * file. Before that it makes sure a working folder under the temp directory holds a small
 * placeholder XML file. It builds a URL resolver that remaps one custom scheme and registers a set
 * of extension objects that share that resolver, folder and placeholder. The result is reported
 * only through the process exit code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using SyveTia.Tools.Xsl.Extension;
using SyveTia.Common;
using SyveTia.Common.Xml.Resolver;
using SyveTia.Common.Xsl.Extension;
using SyveTia.Imaging.Xsl.Extension;


namespace WWTransform
{
    class Program
    {
        /// <summary>
        /// Passed unchanged to ExslDocument as its last constructor argument.
        /// </summary>
        private static readonly int memoryThreshold = 805306368;

        /// <summary>
        /// Passed to the Exec extension together with the working folder; 600 seconds is ten
        /// minutes.
        /// </summary>
        private static readonly long execTimeoutInSeconds = 600;

        private static readonly string syvetiaTempDirectory = Path.Combine(Path.GetTempPath(), "SyveTia");

        private static readonly string transformerFolderName = "Transformer";

        /// <summary>
        /// Resolves to &lt;temp&gt;/SyveTia/Transformer; Exec and ExslDocument both receive this
        /// folder.
        /// </summary>
        private static readonly string workstationPath = Path.Combine(syvetiaTempDirectory, transformerFolderName);

        /// <summary>
        /// The placeholder file &lt;temp&gt;/SyveTia/Transformer/empty.xml, created on demand in
        /// Main.
        /// </summary>
        private static readonly string emptyXmlFilePath = Path.Combine(workstationPath, "empty.xml");

        /// <summary>
        /// Starts empty, and nothing here adds entries before it is handed to AdapterConfiguration.
        /// </summary>
        private static Dictionary<string, string> configuration = new Dictionary<string, string>();

        /// <summary>
        /// Assigned in Main and shared by stylesheet loading, ExslDocument and the URI extension,
        /// so they all resolve URIs the same way.
        /// </summary>
        private static ExtendedUrlResolver resolver = null;

        /// <summary>
        /// Print usage message
        /// </summary>
        private static void printUsageMessage()
        {
            // Written to standard output on both failure paths, before any error text.
            Console.WriteLine("Usage:" +
                              "\r\n\twwtransform.exe <transform-path> <xml-path> <output-path> <original-document-path>");
            Console.WriteLine();
        }

        /// <summary>
        /// Entry point for Transformer that applies a XSL document (transform) to an XML document
        /// to create a ouput document (output path)
        /// </summary>
        /// <param name="args">The XSL document (path), XML document (path), output document (path), and original document (path)</param>
        static void Main(string[] args)
        {
            // Arguments beyond the fourth are ignored.
            if (args.Length >= 4)
            {
                string transformpath = args[0];
                string xmlpath = args[1];
                string outputpath = args[2];
                string originalDocumentpath = args[3];

                // Create transform, settings
                XslCompiledTransform xform = new XslCompiledTransform(true);
                // document() and script must be enabled here, or stylesheets that use them fail to
                // compile in Load.
                XsltSettings settings = new XsltSettings();
                settings.EnableDocumentFunction = true;
                settings.EnableScript = true;

                // Create readers
                XmlReader xmlreader = XmlReader.Create(xmlpath);
                XPathDocument xmldoc = new XPathDocument(xmlpath);

                // Create writer 
                XmlWriter writer = XmlWriter.Create(outputpath);

                // Create resolver
                UriReplaceSchemeMapper mapper = new UriReplaceSchemeMapper(SyveTiaContainerApplication.GetService<IUriMapper>());
                // URIs with the wwxmladapter scheme are rewritten against wwadapter:xml/ before
                // the container-supplied mapper handles them.
                mapper.RegisterReplacementSchemeUri("wwxmladapter", new Uri("wwadapter:xml/"));
                resolver = new MappingUrlResolver(mapper, null);

                //Set WorkstationPath
                LongPathIO.CreateDirectory(workstationPath);

                // Create some empty outputs
                if (!LongPathIO.FileExists(emptyXmlFilePath) || new FileInfo(emptyXmlFilePath).Length == 0)
                {
                    // Reached only when the placeholder is missing or zero-length, so a non-empty
                    // file from an earlier run is reused as is.
                    StringBuilder emptyXmlContent = new StringBuilder();

                    emptyXmlContent.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    emptyXmlContent.AppendLine("<Empty />");

                    // StreamWriter defaults to UTF-8 without a byte order mark, which agrees with
                    // the declaration written above.
                    using (StreamWriter outputFile = new StreamWriter(emptyXmlFilePath))
                    {
                        outputFile.Write(emptyXmlContent.ToString());
                        outputFile.Close();
                    }
                }

                // The placeholder's file URI, given to ExslDocument alongside the working folder.
                Uri outputTempUri = new Uri(emptyXmlFilePath);
                XPathDocument emptyXPD;
                // The Imaging extension's document is parsed from an in-memory string rather than
                // the file, and the reader is disposed once it is loaded.
                using (XmlReader emptyReader = MakeEmptyReader())
                {
                    emptyXPD = new XPathDocument(emptyReader);
                }

                // Fixed at false and passed only to Imaging.
                bool responsiveOutput = false;

                //Set parameters
                XsltArgumentList xArg = new XsltArgumentList();

                // All three parameters use the empty namespace; the styles path is always an empty
                // string.
                xArg.AddParam("ParameterStylesPath", "", "");
                xArg.AddParam("ParameterDocumentPath", "", xmlpath);
                xArg.AddParam("ParameterOriginalDocumentPath", "", originalDocumentpath);

                //Extentions for Structured Ouput
                xArg.AddExtensionObject(AdapterConfiguration.NameSpace, new AdapterConfiguration(configuration));
                xArg.AddExtensionObject(SyveTia.Common.Xsl.Extension.Environment.NameSpace, new SyveTia.Common.Xsl.Extension.Environment());
                xArg.AddExtensionObject(Exec.NameSpace, new Exec(null, workstationPath, execTimeoutInSeconds));
                xArg.AddExtensionObject(ExslDocument.NameSpace, new ExslDocument(workstationPath, resolver, outputTempUri, memoryThreshold));
                xArg.AddExtensionObject(FileSystem.NameSpace, new FileSystem());
                xArg.AddExtensionObject(Fonts.NameSpace, new Fonts());
                xArg.AddExtensionObject(Log.NameSpace, new Log());
                xArg.AddExtensionObject(MultiSearchReplaceExtension.NameSpace, new MultiSearchReplaceExtension());
                xArg.AddExtensionObject(NodeSet.NameSpace, new NodeSet());
                xArg.AddExtensionObject(StageInfo.NameSpace, new StageInfo());
                // These two extensions receive shared singleton instances rather than new objects.
                xArg.AddExtensionObject(StringUtilities.NameSpace, StringUtilities.Singleton);
                xArg.AddExtensionObject(Units.NameSpace, Units.Singleton);
                xArg.AddExtensionObject(SyveTia.Common.Xsl.Extension.URI.NameSpace, new SyveTia.Common.Xsl.Extension.URI(resolver));
                xArg.AddExtensionObject(ZipExtension.NameSpace, new ZipExtension());
                xArg.AddExtensionObject(Imaging.NameSpace, new Imaging(emptyXPD, responsiveOutput));

                // Load sits inside the try block, so stylesheet compile errors also produce the
                // transform-failure exit code.
                try
                {
                    // Load transform and apply to input
                    xform.Load(transformpath, settings, resolver);
                    xform.Transform(xmlreader, xArg, writer);
                }
                catch (Exception e)
                {
                    // Print out errors to console error stream
                    printUsageMessage();
                    // Walks the exception chain from the outermost to the innermost exception,
                    // printing one message per line to standard error.
                    while (e != null)
                    {
                        Console.Error.WriteLine(e.Message);
                        e = e.InnerException;
                    }
                    System.Environment.Exit((int)ExitCodes.EXIT_TRANSFORM_FAILURE);
                }
                // Reached only when the transform succeeds, since Environment.Exit in the catch
                // block does not return.
                System.Environment.Exit((int)ExitCodes.EXIT_SUCCESS);
            }
            else
            {
                printUsageMessage();
                // The run ends with the not-enough-arguments code whenever fewer than four
                // arguments are given.
                System.Environment.Exit((int)ExitCodes.EXIT_NOT_ENOUGH_ARGS);
            }
        }

        /// <summary>
        /// Make an empty XmlReader from a text reader consisting of an opening tag and a closing tag
        /// </summary>
        /// <returns>The empty XmlReader</returns>
        private static XmlReader MakeEmptyReader()
        {
            // The same content as the placeholder file's root element, without the XML
            // declaration.
            string emptyOutputContent = "<Empty />";
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
            // A null name table here makes the context use the namespace manager's table, so both
            // share one NameTable.
            XmlParserContext context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);
            // Passing XmlNodeType.Element creates an XML document implicitly
            return new XmlTextReader(emptyOutputContent, XmlNodeType.Element, context);
        }
    }
}
