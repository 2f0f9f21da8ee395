using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SyveTia.Common;
using SyveTia.Common.Xml.Resolver;
using SyveTia.License;
using SyveTia.Tools;

namespace HelperAdapterHost
{
    /// <summary>
    /// Does ePublisher's part for the Helper Adapter plug-in: maps wwadapter: and wwhelper: to the
    /// adapters and helpers folders, creates the plug-in's tool adapter, runs one job through it.
    /// </summary>
    public static class Program
    {
        private const string Usage = "Usage: HelperAdapterHost.exe <adapters-folder> <helpers-folder> <job> <document> [arguments]\n" +
            "jobs: GenerateXML <xml-path> | GetDocumentComponents | GetBookComponents | GetDocumentType | GetFileIncludes\n" +
            "      DuplicateDocumentAndApplySettings <copy-path> [name=value ...] | GeneratePDF <pdf-path> | GeneratePDFWithSaveAs <pdf-path>\n" +
            "      GeneratePostScriptForPDF <ps-path> | GeneratePostScriptForImage <image-path> <ps-path> (document: the WIF path)\n" +
            "      CreatePreviewImages <wif-path> <preview-folder> <info-path> | NavigateDiscussion";

        /// <summary>
        /// ePublisher without a licence: an evaluation copy.
        /// </summary>
        private class EvaluationApplication : ISyveTiaLicensedApplication
        {
            public bool EvaluationOnly()
            {
                return true;
            }
        }

        /// <summary>
        /// A request that nobody aborts.
        /// </summary>
        public class Progress : IProgress
        {
            public bool Abort
            {
                get { return false; }
            }
        }

        public static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine(Usage);
                return 1;
            }

            using (IToolAdapter adapter = CreateAdapter(args[0], args[1]))
            {
                return Run(adapter, args[2], Path.GetFullPath(args[3]), args.Skip(4).ToArray()) ? 0 : 1;
            }
        }

        /// <summary>
        /// Registers the URI mapping, finds the [ToolAdapter] class of the plug-in beside this
        /// program, creates it and hands it the application and an empty configuration.
        /// </summary>
        public static IToolAdapter CreateAdapter(string adaptersFolder, string helpersFolder)
        {
            var mapper = new UriReplaceSchemeMapper(null);
            mapper.RegisterReplacementSchemeUri("wwadapter", FolderUri(adaptersFolder));
            mapper.RegisterReplacementSchemeUri("wwhelper", FolderUri(helpersFolder));
            SyveTiaContainerApplication.RegisterService<IUriMapper>(mapper);

            string pluginPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SyveTia.Publish.Adapters.Helper.dll");
            Type adapterType = Assembly.LoadFrom(pluginPath).GetTypes().First(type => type.IsDefined(typeof(ToolAdapterAttribute), false));
            var adapter = (IToolAdapter)Activator.CreateInstance(adapterType);
            if (!adapter.Create(new EvaluationApplication(), new Dictionary<string, string>()))
            {
                throw new InvalidOperationException("The tool adapter " + adapterType.FullName + " was not created.");
            }
            return adapter;
        }

        private static Uri FolderUri(string folder)
        {
            return new Uri(Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Runs the job on the document and prints what came back; true where the job succeeded.
        /// </summary>
        private static bool Run(IToolAdapter adapter, string job, string document, string[] arguments)
        {
            var progress = new Progress();
            Func<int, string> path = index => Path.GetFullPath(arguments[index]);
            var lists = new Dictionary<string, IEnumerable>();
            bool success;
            switch (job)
            {
                case "GenerateXML":
                    success = adapter.GenerateXML(progress, document, document, path(0));
                    break;
                case "GetDocumentComponents":
                    string[] names = { "conditions", "conditionExpressions", "variables", "paragraphStyles", "characterStyles", "tableStyles", "markerTypes", "graphicStyles", "pageStyles" };
                    var found = names.ToDictionary(name => name, name => (IDictionary)new Hashtable());
                    var xrefs = new ArrayList();
                    success = adapter.GetDocumentComponents(progress, new ArrayList { document }, found["conditions"], found["conditionExpressions"], found["variables"], found["paragraphStyles"], found["characterStyles"], found["tableStyles"], found["markerTypes"], found["graphicStyles"], found["pageStyles"], xrefs);
                    foreach (var item in found)
                    {
                        lists[item.Key] = item.Value.Keys.Cast<string>().OrderBy(key => key);
                    }
                    lists["xrefs"] = xrefs;
                    break;
                case "GetBookComponents":
                    var files = new ArrayList();
                    success = adapter.GetBookComponents(progress, document, files);
                    lists["files"] = files;
                    break;
                case "GetDocumentType":
                    Console.WriteLine("documentType: " + adapter.GetDocumentType(progress, document));
                    return true;
                case "GetFileIncludes":
                    var includes = new ArrayList();
                    success = adapter.GetFileIncludes(document, includes);
                    lists["includes"] = includes;
                    break;
                case "DuplicateDocumentAndApplySettings":
                    var variables = arguments.Skip(1).Select(pair => pair.Split(new[] { '=' }, 2)).ToDictionary(pair => pair[0], pair => pair[1]);
                    success = adapter.DuplicateDocumentAndApplySettings(progress, document, path(0), false, variables, new Hashtable(), new Hashtable(), new ArrayList(), "");
                    break;
                case "GeneratePDF":
                    success = adapter.GeneratePDF(progress, document, document, true, new Hashtable(), new Hashtable(), "", path(0));
                    break;
                case "GeneratePDFWithSaveAs":
                    success = adapter.GeneratePDFWithSaveAs(progress, document, document, true, new Hashtable(), new Hashtable(), "", path(0));
                    break;
                case "GeneratePostScriptForPDF":
                    long pages = adapter.GeneratePostScriptForPDF(progress, document, document, 0, true, new Hashtable(), new Hashtable(), path(0));
                    Console.WriteLine("pages: " + pages);
                    return pages > 0;
                case "GeneratePostScriptForImage":
                    var attributes = new Hashtable { { "path", document }, { "image-path", path(0) } };
                    success = adapter.GeneratePostScriptForImage(progress, attributes, path(1));
                    break;
                case "CreatePreviewImages":
                    success = adapter.CreatePreviewImages(progress, document, path(0), path(1), path(2));
                    break;
                case "NavigateDiscussion":
                    success = adapter.NavigateDiscussion(document, "");
                    break;
                default:
                    Console.Error.WriteLine(Usage);
                    return false;
            }

            Console.WriteLine("result: " + success);
            foreach (var list in lists)
            {
                Console.WriteLine(list.Key + ": " + string.Join(", ", list.Value.Cast<object>()));
            }
            return success;
        }
    }
}
