using System;
using System.IO;
using SyveTia.Tools;

namespace SyveTia.Tests
{
    /// <summary>
    /// The Helper Adapter as HelperAdapterHost creates it, over a copy of the stand-in helpers with
    /// two more: "nocmd", whose map.json names no cmd, and "catalogued", whose preview stylesheet
    /// imports the markdown one and reads its document by a public id that its catalog.xml maps
    /// (twice), and "chunked", which writes much to standard error and its answer in two parts.
    /// </summary>
    public sealed class HelperAdapterFixture : IDisposable
    {
        public readonly string Folder = Programs.NewFolder();
        public readonly IToolAdapter Adapter;

        public HelperAdapterFixture()
        {
            string adapters = Path.Combine(Folder, "Adapters");
            CopyFolder(Programs.Stubs("Adapters"), adapters);
            Write(Path.Combine(adapters, "helper", "nocmd", "map.json"), "{ \"extension\": \".txt\" }");
            string catalogued = Path.Combine(adapters, "helper", "catalogued");
            Write(Path.Combine(catalogued, "map.json"), "{ \"cmd\": \"none\", \"extension\": \".page\" }");
            string pageEntry = "<DTD public-id='-//SyveTia Tests//XML Page//EN' system-uri='wwhelperadapter:catalogued/page.xml' />";
            Write(Path.Combine(catalogued, "catalog.xml"), "<XmlCatalog xmlns='urn:SyveTia-XmlToolAdapter-Xml-Catalog-Schema'>" + pageEntry + pageEntry + "</XmlCatalog>");
            Write(Path.Combine(catalogued, "page.xml"), "<document><heading level='1'>From the catalog</heading></document>");
            Write(Path.Combine(catalogued, "xsl", "create-preview-images.xsl"), "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>" +
                "<xsl:import href='wwhelperadapter:markdown/xsl/create-preview-images.xsl' />" +
                "<xsl:variable name='document' select=\"document('-//SyveTia Tests//XML Page//EN')/document\" /></xsl:stylesheet>");
            string chunked = Path.Combine(adapters, "helper", "chunked");
            Write(Path.Combine(chunked, "map.json"), "{ \"cmd\": \"chunked.sh\", \"extension\": \".chunked\" }");
            Write(Path.Combine(chunked, "chunked.sh"), "#!/bin/sh\ncat > /dev/null\nhead -c 200000 /dev/zero | tr '\\0' x >&2\n" +
                "echo '{ \"result\": false,'\nsleep 1\necho '\"params\": { \"paragraphStyles\": [ \"Body\" ] } }'\n");
            Programs.Run("chmod", $"+x \"{Path.Combine(chunked, "chunked.sh")}\"", new System.Collections.Generic.Dictionary<string, string>(), out string output);

            Adapter = HelperAdapterHost.Program.CreateAdapter(adapters, Programs.Stubs("Helpers"));
        }

        public string Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public string Document(string name, string text)
        {
            return Write(Path.Combine(Folder, name), text);
        }

        private static void CopyFolder(string source, string target)
        {
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }

        public void Dispose()
        {
            Adapter.Dispose();
        }
    }
}
