using System;
using System.Collections;
using System.Collections.Generic;
using SyveTia.Common;

namespace SyveTia.Tools
{
    /// <summary>
    /// What the application calls on the tool adapter that a plug-in marks with [ToolAdapter]:
    /// created, then Create, then the requests for its documents, then Dispose.
    /// </summary>
    public interface IToolAdapter : IDisposable
    {
        event UpdateStatusEventHandler UpdateStatus;

        bool Create(ISyveTiaApplication applicationInstance, Dictionary<string, string> configuration);

        bool Validate();

        void Stop();

        bool Stopped();

        bool CheckForUniqueId(string filename, string uniqueID);

        void CheckForUniqueIds(Hashtable fileUniqueHash);

        bool UpdateUniqueIDs(string docPath, Hashtable uniqueIDsHash);

        bool CreatePreviewImages(IProgress progress, string documentPath, string documentWifPath, string previewDirectoryPath, string previewImagesInfoPath);

        bool DuplicateDocumentAndApplySettings(IProgress progress, string documentPath, string duplicateDocumentPath, bool reapplyListTemplates, IDictionary variables, IDictionary conditions, IDictionary conditionExpressions, IList xrefFormats, string documentType);

        bool GeneratePDF(IProgress progress, string originalDocument, string documentPath, bool singleFile, IDictionary tocStyles, IDictionary projectFiles, string pdfSettings, string pdfFilePath);

        bool GeneratePDFWithSaveAs(IProgress progress, string originalDocumentPath, string documentPath, bool singleFile, IDictionary tocStyles, IDictionary projectFiles, string pdfSettings, string pdfFilePath);

        bool GeneratePostScriptForImage(IProgress progress, Hashtable attributes, string postScriptPath);

        long GeneratePostScriptForPDF(IProgress progress, string originalDocumentPath, string documentPath, int pageNumberOffset, bool singleFile, IDictionary tocStyles, IDictionary projectFiles, string postscriptFilePath);

        bool GenerateXML(IProgress progress, string documentPath, string originalDocumentPath, string xmlPath);

        bool GetBookComponents(IProgress progress, string documentPath, IList filesList);

        bool GetDocumentComponents(IProgress progress, IList filePathList, IDictionary conditions, IDictionary conditionExpressions, IDictionary variables, IDictionary paragraphStyles, IDictionary characterStyles, IDictionary tableStyles, IDictionary markerTypes, IDictionary graphicStyles, IDictionary pageStyles, IList xrefsList);

        bool GetFileIncludes(string path, IList includes);

        DocumentEntry.DocumentType GetDocumentType(IProgress progress, string documentPath);

        bool NavigateDiscussion(string docPath, string uniqueID);

        bool ReanchorDiscussion(out string uniquePath, out string uniqueID);
    }
}
