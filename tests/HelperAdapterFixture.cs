using System;
using System.IO;
using SyveTia.Tools;

namespace SyveTia.Tests
{
    /// <summary>
    /// The Helper Adapter as HelperAdapterHost creates it, over a copy of the stand-in helpers with
    /// two more: "nocmd", whose map.json names no cmd, and "catalogued", whose preview stylesheet
    /// imports the markdown one and reads its document by a public id that its catalog.xml maps.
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
            Write(Path.Combine(catalogued, "catalog.xml"), "<XmlCatalog xmlns='urn:SyveTia-XmlToolAdapter-Xml-Catalog-Schema'>" +
                "<DTD public-id='-//SyveTia Tests//XML Page//EN' system-uri='wwhelperadapter:catalogued/page.xml' /></XmlCatalog>");
            Write(Path.Combine(catalogued, "page.xml"), "<document><heading level='1'>From the catalog</heading></document>");
            Write(Path.Combine(catalogued, "xsl", "create-preview-images.xsl"), "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>" +
                "<xsl:import href='wwhelperadapter:markdown/xsl/create-preview-images.xsl' />" +
                "<xsl:variable name='document' select=\"document('-//SyveTia Tests//XML Page//EN')/document\" /></xsl:stylesheet>");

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
