using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SyveTia.Tools;
using Xunit;

namespace SyveTia.Tests
{
    public class HelperAdapterTests : IClassFixture<HelperAdapterFixture>
    {
        private const string Guide = "# Guide\n\nWelcome to **{{product}}**, the *fast* tool; see [setup](setup.md) and run `go`.\n\n" +
            "- first\n- second\n\n1. one\n\n| Key | Value |\n|-----|-------|\n| a | 1 |\n\n![logo](logo.png)\n\n```\ncode\n```\n";

        private readonly HelperAdapterFixture mFixture;
        private readonly IToolAdapter mAdapter;
        private readonly HelperAdapterHost.Program.Progress mProgress = new HelperAdapterHost.Program.Progress();
        private readonly string mGuide;
        private readonly string mSetup;

        public HelperAdapterTests(HelperAdapterFixture fixture)
        {
            mFixture = fixture;
            mAdapter = fixture.Adapter;
            mGuide = fixture.Document("guide.md", Guide);
            mSetup = fixture.Document("setup.md", "# Setup\n\nInstall {{product}} {{version}}.\n");
        }

        private string PathOf(string name)
        {
            return Path.Combine(mFixture.Folder, name);
        }

        [Fact]
        public void DocumentsWithoutUsableHelperAreRefused()
        {
            string text = mFixture.Document("notes.txt", "notes");
            string word = mFixture.Document("report.docx", "report");

            Assert.False(mAdapter.GenerateXML(mProgress, text, text, PathOf("notes.xml")));
            Assert.False(mAdapter.GenerateXML(mProgress, word, word, PathOf("report.xml")));
            Assert.False(File.Exists(PathOf("notes.xml")) || File.Exists(PathOf("report.xml")));
        }

        [Fact]
        public void GenerateXmlWritesDocumentStructure()
        {
            Assert.True(mAdapter.GenerateXML(mProgress, mGuide, mGuide, PathOf("guide.xml")));

            string xml = File.ReadAllText(PathOf("guide.xml"));
            Assert.Contains("<heading level=\"1\">Guide</heading>", xml);
            Assert.Contains("<strong><variable name=\"product\"/></strong>", xml);
            Assert.Contains("<list type=\"bullet\"><item>first</item><item>second</item></list>", xml);
            Assert.Contains("<row><cell>a</cell><cell>1</cell></row>", xml);
        }

        [Fact]
        public void GetDocumentComponentsFillsStylesAndVariables()
        {
            IDictionary[] found = Enumerable.Range(0, 9).Select(index => (IDictionary)new Hashtable()).ToArray();

            Assert.True(mAdapter.GetDocumentComponents(mProgress, new ArrayList { mGuide, mSetup }, found[0], found[1], found[2], found[3], found[4], found[5], found[6], found[7], found[8], new ArrayList()));

            Assert.Equal(new[] { "product", "version" }, found[2].Keys.Cast<string>().OrderBy(key => key));
            Assert.Equal(new[] { "Code Block", "Heading 1", "List Bullet", "List Number", "Paragraph", "Table Cell" }, found[3].Keys.Cast<string>().OrderBy(key => key));
            Assert.Equal(new[] { "Code", "Emphasis", "Strong" }, found[4].Keys.Cast<string>().OrderBy(key => key));
            Assert.Equal(new[] { "Table" }, found[5].Keys.Cast<string>());
            Assert.Equal(new[] { "Image" }, found[7].Keys.Cast<string>());
        }

        [Fact]
        public void HelpersWholeAnswerIsReadAndItsFalseResultKept()
        {
            string document = mFixture.Document("notes.chunked", "notes");
            IDictionary[] found = Enumerable.Range(0, 9).Select(index => (IDictionary)new Hashtable()).ToArray();

            var call = System.Threading.Tasks.Task.Run(() => mAdapter.GetDocumentComponents(mProgress, new ArrayList { document }, found[0], found[1], found[2], found[3], found[4], found[5], found[6], found[7], found[8], new ArrayList()));

            Assert.True(call.Wait(TimeSpan.FromSeconds(60)), "the helper's run did not end");
            Assert.False(call.Result);
            Assert.Equal(new[] { "Body" }, found[3].Keys.Cast<string>());
        }

        [Fact]
        public void BookListsItsDocumentsAndTopicIsNoBook()
        {
            string book = mFixture.Document("book.md", "- [Guide](guide.md)\n- [Setup](setup.md)\n");
            var files = new ArrayList();

            Assert.True(mAdapter.GetBookComponents(mProgress, book, files));

            Assert.Equal(new object[] { mGuide, mSetup }, files.ToArray());
            Assert.Equal(DocumentEntry.DocumentType.Book, mAdapter.GetDocumentType(mProgress, book));
            Assert.Equal(DocumentEntry.DocumentType.Topic, mAdapter.GetDocumentType(mProgress, mGuide));
        }

        [Fact]
        public void GetFileIncludesListsLinkedDocumentsButNotItself()
        {
            string self = mFixture.Document("self.md", "[me](self.md) and [setup](setup.md)");
            var includes = new ArrayList();

            Assert.True(mAdapter.GetFileIncludes(self, includes));

            Assert.Equal(new object[] { mSetup }, includes.ToArray());
        }

        [Fact]
        public void DuplicateAppliesVariableValues()
        {
            var variables = new Hashtable { { "product", "Publisher" } };

            Assert.True(mAdapter.DuplicateDocumentAndApplySettings(mProgress, mSetup, PathOf("copy.md"), false, variables, new Hashtable(), new Hashtable(), new ArrayList(), ""));

            Assert.Equal("# Setup\n\nInstall Publisher {{version}}.\n", File.ReadAllText(PathOf("copy.md")));
        }

        [Fact]
        public void GeneratePdfWithSaveAsWritesPdf()
        {
            Assert.True(mAdapter.GeneratePDFWithSaveAs(mProgress, mGuide, mGuide, true, new Hashtable(), new Hashtable(), "", PathOf("guide.pdf")));

            Assert.StartsWith("%PDF", File.ReadAllText(PathOf("guide.pdf")));
        }

        [Fact]
        public void GeneratePostScriptForPdfAnswersPageCount()
        {
            string longDocument = mFixture.Document("long.md", string.Concat(Enumerable.Range(1, 120).Select(line => $"Paragraph {line}.\n\n")));

            long pages = mAdapter.GeneratePostScriptForPDF(mProgress, longDocument, longDocument, 0, true, new Hashtable(), new Hashtable(), PathOf("long.ps"));

            Assert.True(pages > 1);
            Assert.Equal(pages, Regex.Matches(File.ReadAllText(PathOf("long.ps")), @"^%%Page: ", RegexOptions.Multiline).Count);
        }

        [Fact]
        public void GeneratePostScriptForImageOfWifRendersImageThroughFop()
        {
            using (var image = new Bitmap(40, 20))
            {
                image.Save(PathOf("logo.png"), ImageFormat.Png);
            }
            var attributes = new Hashtable { { "path", PathOf("guide.md.wif") }, { "image-path", PathOf("logo.png") } };

            Assert.True(mAdapter.GeneratePostScriptForImage(mProgress, attributes, PathOf("logo.ps")));

            Assert.Contains("%%BoundingBox: 0 0 40 20", File.ReadAllText(PathOf("logo.ps")));
        }

        [Fact]
        public void CreatePreviewImagesDrawsDocumentXml()
        {
            string wif = PathOf("guide.md.wif");
            Assert.True(mAdapter.GenerateXML(mProgress, mGuide, mGuide, wif));

            // The helper is found by the extension before ".wif"
            Assert.True(mAdapter.CreatePreviewImages(mProgress, wif, wif, PathOf("preview"), PathOf("preview/info.xml")));

            Assert.Contains("\u2022 first", File.ReadAllText(PathOf("preview/preview-1.svg")));
            Assert.Contains($"<Image path=\"{PathOf("preview")}/preview-1.svg\"", File.ReadAllText(PathOf("preview/info.xml")));
        }

        [Fact]
        public void CatalogMapsPublicIdThatPreviewTransformReads()
        {
            string page = mFixture.Document("start.page", "");

            Assert.True(mAdapter.CreatePreviewImages(mProgress, page, page, PathOf("page-preview"), PathOf("page-preview/info.xml")));

            Assert.Contains("From the catalog", File.ReadAllText(PathOf("page-preview/preview-1.svg")));
        }

        [Fact]
        public void NavigateDiscussionStartsOnlyExistingDocument()
        {
            // Mono starts an executable document itself; its fallback to xdg-open for others is never reached.
            string document = mFixture.Document("discussion.md", $"#!/bin/sh\ntouch \"{PathOf("opened")}\"\n");
            Assert.Equal(0, Programs.Run("chmod", $"+x \"{document}\"", new System.Collections.Generic.Dictionary<string, string>(), out string output));

            Assert.False(mAdapter.NavigateDiscussion(PathOf("missing.md"), ""));
            Assert.True(mAdapter.NavigateDiscussion(document, ""));

            for (int wait = 0; wait < 50 && !File.Exists(PathOf("opened")); wait++)
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.True(File.Exists(PathOf("opened")));
        }

        [Fact]
        public void DisposeRemovesDataFolder()
        {
            string dataFolder = Path.Combine(Path.GetTempPath(), "SyveTia", "HelperAdapter");
            IToolAdapter adapter = HelperAdapterHost.Program.CreateAdapter(Path.Combine(mFixture.Folder, "Adapters"), Programs.Stubs("Helpers"));
            Assert.True(Directory.Exists(dataFolder));

            adapter.Dispose();

            Assert.False(Directory.Exists(dataFolder));
        }
    }
}
