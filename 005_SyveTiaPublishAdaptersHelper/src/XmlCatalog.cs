/*
 * Maps DTD public identifiers to system URIs read from catalog.xml files and layers that table
 * over another IUriMapper. The constructor loads each catalog path the adapter lists that exists
 * on disk. A lookup first checks the public-id table and passes the matching system URI on to the
 * base mapper. If the base mapper has no answer, the catalog's own URI is used. Strings that are
 * not in the table go straight to the base mapper.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using SyveTia.Common;
using SyveTia.Common.Xml.Resolver;

namespace SyveTia.Publish.Adapters.Helper
{
    internal class XmlCatalog : IUriMapper
    {
        private IUriMapper _BaseUriMapper;
        /// <summary>
        /// Ordinal keys, so a public id must match exactly, including case.
        /// </summary>
        private readonly Dictionary<string, Uri> _PublicToSystem;

        public static readonly string NamespaceUri = "urn:SyveTia-XmlToolAdapter-Xml-Catalog-Schema";

        public XmlCatalog(HelperAdapter pHelperAdapter, IUriMapper pBaseUriMapper)
        {
            _BaseUriMapper = pBaseUriMapper;
            _PublicToSystem = new Dictionary<string, Uri>(StringComparer.Ordinal);

            foreach (string lCatalogPath in pHelperAdapter.GetScriptEntryPaths(new string[] { "catalog.xml" }))
            {
                // Listed paths with no file behind them are skipped.
                if (LongPathIO.FileExists(lCatalogPath))
                    ReadCatalog(lCatalogPath);
            }
        }

        private void ReadCatalog(string pPath)
        {
            XmlReaderSettings lSettings = new XmlReaderSettings();

            XPathDocument lDoc;
            using (XmlReader lReader = XmlReader.Create(pPath, lSettings))
            {
                lDoc = new XPathDocument(lReader, XmlSpace.Default);
                lReader.Close();
            }

            XPathNavigator lNav = lDoc.CreateNavigator();
            XmlNamespaceManager lNsMgr = new XmlNamespaceManager(new NameTable());
            lNsMgr.AddNamespace("wwxmlcatalog", XmlCatalog.NamespaceUri);

            // Only DTD elements that are direct children of a root XmlCatalog element in the
            // catalog namespace are read, and the prefix is bound only within this namespace
            // manager.
            XPathNodeIterator lDTD = lNav.Select("/wwxmlcatalog:XmlCatalog/wwxmlcatalog:DTD", lNsMgr);

            while (lDTD.MoveNext())
            {
                XPathNavigator lEntry = lDTD.Current.Clone();
                // A DTD element with no attributes contributes nothing.
                if (lEntry.MoveToFirstAttribute())
                {
                    string lFormalPublicId = null;
                    string lSystemLiteral = null;

                    //found a DTD element with attributes, search for public-id and system-uri

                    do
                    {
                        // All other attributes are ignored.
                        if (string.Compare(lEntry.Name, "public-id", StringComparison.Ordinal) == 0)
                        {
                            lFormalPublicId = lEntry.Value;
                        }
                        else if (string.Compare(lEntry.Name, "system-uri", StringComparison.Ordinal) == 0)
                        {
                            lSystemLiteral = lEntry.Value;
                        }
                    } while (lEntry.MoveToNextAttribute());

                    // An entry needs both a non-empty public-id and a non-empty system-uri, or it
                    // is skipped.
                    if (!string.IsNullOrEmpty(lFormalPublicId) && !string.IsNullOrEmpty(lSystemLiteral))
                    {
                        try
                        {
                            // The first entry of a public id is the one used
                            if (!_PublicToSystem.ContainsKey(lFormalPublicId))
                                _PublicToSystem.Add(lFormalPublicId, new Uri(lSystemLiteral));
                        }
                        catch (UriFormatException) { }
                    }
                }
            }
        }

        /// <summary>
        /// The base mapper's candidates for the catalog URI take priority over that URI itself. For
        /// example, if public id P maps to system URI U and the base mapper returns two candidates
        /// for U, both are returned. If it returns none, the result is just [U].
        /// </summary>
        public List<Uri> PossibleMappedUris(string uriToMapAsString)
        {
            List<Uri> lResult = new List<Uri>();

            if (_PublicToSystem.ContainsKey(uriToMapAsString))
            {
                Uri lUri = _PublicToSystem[uriToMapAsString];
                // OriginalString passes the catalog text as written rather than the Uri's
                // normalised form.
                List<Uri> lLowerPriorityResults = _BaseUriMapper.PossibleMappedUris(lUri.OriginalString);
                if (lLowerPriorityResults.Count > 0)
                {
                    lResult.AddRange(lLowerPriorityResults);
                }
                else
                {
                    lResult.Add(lUri);
                }
            }
            else
            {
                lResult = _BaseUriMapper.PossibleMappedUris(uriToMapAsString);
            }
            return lResult;
        }

        /// <summary>
        /// Follows the same priority as PossibleMappedUris. A null from the base mapper keeps the
        /// catalog URI, and for an id not in the table the base mapper's answer, null included, is
        /// returned unchanged.
        /// </summary>
        public Uri MapUri(string uriToMapAsString)
        {
            Uri lResult;
            if (_PublicToSystem.ContainsKey(uriToMapAsString))
            {
                lResult = _PublicToSystem[uriToMapAsString];

                Uri lDownstreamResult = _BaseUriMapper.MapUri(lResult.OriginalString);
                if (lDownstreamResult != null)
                {
                    lResult = lDownstreamResult;
                }
            }
            else
            {
                lResult = _BaseUriMapper.MapUri(uriToMapAsString);
            }
            return lResult;
        }
    }
}
