/*
 * Implements a tool adapter that hands document operations (preview images, PDF and PostScript
 * output, XML export, duplication and component or include discovery) to helper scripts picked by
 * the document's file extension. Create must run first, because it loads the configuration,
 * prepares a temporary data directory, builds the URI mapper and resolvers, and creates the
 * HelperMap that every operation depends on. Most operations find a HelperMapInfo through
 * LookupScriptMapInfo, serialize their arguments to JSON for Runner.ExecuteHelper, and then read
 * the "result", "log" and "params" keys of its reply or check that the expected output file
 * exists. CreatePreviewImages instead runs an XSLT script from the helper's xsl directory, with a
 * set of extension objects registered. Exceptions other than OutOfMemoryException are logged and
 * turned into a false or zero result, and disposing the adapter deletes its data directory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using SyveTia.Common;
using SyveTia.Common.Logging;
using SyveTia.Common.Util;
using SyveTia.Common.Xml.Resolver;
using SyveTia.Common.Xsl;
using SyveTia.Common.Xsl.Extension;
using SyveTia.Imaging;
using SyveTia.Imaging.Xsl.Extension;
using SyveTia.License;
using SyveTia.Publish.Adapters.Helper.Serializers;
using SyveTia.Tools;
using SyveTia.Tools.Xsl.Extension;

using Environment = SyveTia.Common.Xsl.Extension.Environment;
using Log = SyveTia.Common.Logging.Log;
using Path = SyveTia.Common.Util.PathWithCaching;

namespace SyveTia.Publish.Adapters.Helper {
  /// <summary>
  /// Registered as a tool adapter for the ".md" extension. Configuration is copied per instance
  /// from a static default that every instance shares.
  /// </summary>
  [ToolAdapter( "Helper Adapter" )]
  [SyveTia.Tools.ToolAdapterExtension( ".md", "MarkdownDocument" )]
  [LicenseProvider( typeof( SyveTiaLicenseProvider ) )]
  internal class HelperAdapter : DisposableBase, IToolAdapter, ISyveTiaLicensedProduct {
    // OutOfMemory threshold in bytes (768Mb = 0.75Gb)
    private static readonly int smMemoryThreshold = 805306368;
    // Flag to specify debug mode
    private static readonly bool smDebugXmlAdapter = AppConfig.Get( "DebugHelperAdapter", "false" ).ToLower().Equals( "true" );
    /// <summary>
    /// Passed to the XslCompiledTransform constructor to turn on debug support for loaded
    /// stylesheets.
    /// </summary>
    private static readonly bool smDebugXSLTransforms = AppConfig.Get( "DebugXSLTransforms", "false" ).ToLower().Equals( "true" );

    // Resources
    public event UpdateStatusEventHandler UpdateStatus;

    // Tool Adapter variables and flags
    private static readonly string mToolName = "Helper Adapter";

    /// <summary>
    /// LoadConfiguration replaces this with an entry-by-entry copy of smDefaultConfiguration, so
    /// changes to the instance copy do not reach the static defaults.
    /// </summary>
    private Dictionary<string, string> mConfiguration = new Dictionary<string, string>();
    /// <summary>
    /// Cached result of the Checksum property. Create resets it to null so that it is computed
    /// again from the new configuration.
    /// </summary>
    private string mChecksum;
    private string mDataDirectory;
    /// <summary>
    /// Static, so a non-null configuration passed to any instance's Create becomes the default for
    /// later instances created with a null configuration.
    /// </summary>
    private static Dictionary<string, string> smDefaultConfiguration = new Dictionary<string, string>();
    private int mPluginID = 51;
    private int mPluginVersion = 1;

    /// <summary>
    /// Set by Stop and read by Stopped.
    /// </summary>
    private bool mStop;

    /// <summary>
    /// Location of the executing assembly. It serves as the base URI for mResolver and
    /// ExslDocument, and Create must set it before SetupScriptEntryComponents.
    /// </summary>
    private Uri mEmptyUri;
    /// <summary>
    /// One "wwhelperadapter:" URI string per distinct helper directory name found under the mapped
    /// helper locations.
    /// </summary>
    private List<string> mPossibleScriptEntryUriStrings;

    /// <summary>
    /// Resolves script and helper URIs directly through the scheme mapper. mResolver, below,
    /// resolves through the XmlCatalog and is used for stylesheet loading and transforms.
    /// </summary>
    private ExtendedUrlResolver mScriptEntryResolver;
    private ExtendedUrlResolver mResolver;
    private HelperMap mHelperMap;
    private XmlCatalog mXmlCatalog;
    private RuntimeLicense mLicense;

    private SyveTia.Common.Xsl.Extension.URI uriExtension;
    private ISyveTiaLicensedApplication mApplication;

    // add a key value pair to a dictionary    
    internal void AddComponents( IDictionary dictionary, string key, string value ) {
      try {
        dictionary[key] = value;
      } catch( OutOfMemoryException ) {
        throw;
      } catch( Exception exception ) {
        HandleGenericException( exception );
      }
    }

    // add a document xref object to a list
    internal void AddXRefPairToList( IList list, string name, string value ) {
      try {
        list.Add( new DocumentXRef( name, value ) );
      } catch( OutOfMemoryException ) {
        throw;
      } catch( Exception exception ) {
        HandleGenericException( exception );
      }
    }

    // add the needed extension objects
    private void AddExtensionObjects( XsltArgumentList argumentList, IProgress progress, Progress progressExtension ) {
      // Read from the licensed application, so Create must have stored an
      // ISyveTiaLicensedApplication. The flag is passed to the Imaging extension.
      bool evaluationOnly = Application.EvaluationOnly();
      long maxScriptDuration = 3600; //ONE HOUR!

      // A tiny document holding only <Empty />. The reader can be disposed right away because
      // XPathDocument loads the whole input in its constructor.
      XPathDocument evaluationDocument;
      using( var reader = MakeEmptyReader() ) {
        evaluationDocument = new XPathDocument( reader );
      }

      // Each extension object is bound to its own namespace, which stylesheets declare in order to
      // call its functions. Progress reuses the caller's progressExtension so that stage
      // information stays shared, and ExslDocument and Exec receive the data directory, resolvers,
      // memory threshold and script time limit.
      argumentList.AddExtensionObject( Tools.Xsl.Extension.AdapterConfiguration.NameSpace, new Tools.Xsl.Extension.AdapterConfiguration( Configuration ) );
      argumentList.AddExtensionObject( Progress.NameSpace, progressExtension );
      argumentList.AddExtensionObject( Common.Xsl.Extension.Log.NameSpace, new Common.Xsl.Extension.Log() );
      argumentList.AddExtensionObject( FileSystem.NameSpace, new FileSystem() );
      argumentList.AddExtensionObject( Fonts.NameSpace, new Fonts() );
      argumentList.AddExtensionObject( URI.NameSpace, new URI( mResolver ) );
      argumentList.AddExtensionObject( StringUtilities.NameSpace, StringUtilities.Singleton );
      argumentList.AddExtensionObject( Units.NameSpace, Units.Singleton );
      argumentList.AddExtensionObject( ExslDocument.NameSpace, new ExslDocument( mDataDirectory, mResolver, mEmptyUri, smMemoryThreshold ) );
      argumentList.AddExtensionObject( Exec.NameSpace, new Exec( progress, mDataDirectory, maxScriptDuration ) );
      argumentList.AddExtensionObject( MultiSearchReplaceExtension.NameSpace, new MultiSearchReplaceExtension() );
      argumentList.AddExtensionObject( NodeSet.NameSpace, new NodeSet() );
      argumentList.AddExtensionObject( Environment.NameSpace, new Environment() );
      argumentList.AddExtensionObject( ZipExtension.NameSpace, new ZipExtension() );
      argumentList.AddExtensionObject( StageInfo.NameSpace, new StageInfo() );
      argumentList.AddExtensionObject( Imaging.Xsl.Extension.Imaging.NameSpace, new Imaging.Xsl.Extension.Imaging( evaluationDocument, evaluationOnly ) );
    }

    // Called just before the adapter flushes it's Unique IDs and locks the document.
    // This allows the adapter to compare the existing UIDs to previous Unique IDs exposed
    // by other files.
    public bool CheckForUniqueId( string filename, string uniqueID ) {
      // Returns false for every file.
      return false;
    }


    // Called after all referenced files have had CheckForUniqueId called
    public void CheckForUniqueIds( Hashtable fileUniqueHash ) {
    }

    /// <summary>
    /// With a non-null argument, the static defaults are replaced first and then copied. With null,
    /// the previous defaults are copied. For example, Create(app, {A=1}) followed by Create(app2,
    /// null) gives app2 {A=1}.
    /// </summary>
    private void LoadConfiguration( Dictionary<string, string> configuration ) {
      if( configuration != null ) {
        smDefaultConfiguration = configuration;
      }

      mConfiguration = new Dictionary<string, string>();
      foreach( var item in smDefaultConfiguration ) {
        mConfiguration[item.Key] = item.Value;
      }
    }

    private void SetupDataDirectory() {
      // Builds <temp>/SyveTia/HelperAdapter, the same path for every instance, and creates it if
      // it is missing. OnDispose deletes it recursively.
      mDataDirectory = Path.Combine( System.IO.Path.GetTempPath(), "SyveTia", "HelperAdapter" );
      if( !LongPathIO.DirectoryExists( mDataDirectory ) ) {
        LongPathIO.CreateDirectory( mDataDirectory );
      }
    }

    private void SetupScriptEntryComponents() {
      // Wraps the container's IUriMapper so that the "wwhelperadapter" scheme is rewritten to
      // "wwadapter:helper/". The order matters: the helper list and the script resolver need the
      // mapper, uriExtension needs the script resolver, and mResolver needs the catalog and
      // mEmptyUri.
      var mapper = new UriReplaceSchemeMapper( SyveTiaContainerApplication.GetService<IUriMapper>() );
      mapper.RegisterReplacementSchemeUri( "wwhelperadapter", new Uri( "wwadapter:helper/" ) );
      mPossibleScriptEntryUriStrings = GetPossibleScriptEntryDirectoryUriStrings( mapper );
      mScriptEntryResolver = new MappingUrlResolver( mapper, null );
      uriExtension = new URI( mScriptEntryResolver );

      mXmlCatalog = new XmlCatalog( this, mapper );
      mResolver = new MappingUrlResolver( mXmlCatalog, mEmptyUri );
    }

    // Handle when an xsl:message element is reached
    private void Transform_XsltMessageEncountered( object sender, XsltMessageEncounteredEventArgs messageEvent ) {
      // Text from xsl:message elements goes to the user log as a warning and does not stop the
      // transform.
      Log.User.Warn( messageEvent.Message );
    }

    // Called when newly constructed, this will load the configuration into the adapter
    // Checksumming is how the adapter maintains integrity with the form processing
    // and rendering logic in .xml pages.  
    public bool Create( ISyveTiaApplication applicationInstance, Dictionary<string, string> configuration ) {
      var success = false;
      try {
        // The "as" cast leaves mApplication null when the instance does not implement the licensed
        // interface. The steps that follow run in dependency order, and HelperMap is built last,
        // once the resolvers and helper directory list exist.
        mApplication = applicationInstance as ISyveTiaLicensedApplication;
        LoadConfiguration( configuration );
        mChecksum = null;
        mEmptyUri = new Uri( Assembly.GetExecutingAssembly().Location );
        SetupDataDirectory();
        SetupScriptEntryComponents();
        mHelperMap = new HelperMap( this );
        // Becomes true only if every setup step completes. Any other exception is logged and
        // Create returns false.
        success = true;
      } catch( OutOfMemoryException ) {
        throw;
      } catch( Exception exception ) {
        HandleGenericException( exception );
      }

      return success;
    }

    // Requests to create preview images
    public bool CreatePreviewImages( IProgress progress, string documentPath, string documentWifPath, string previewDirectoryPath, string previewImagesInfoPath ) {
      var success = false;
      // Validate always returns true, so its result is not checked.
      Validate();

      try {
        // A document whose extension has no helper mapping returns false without any files being
        // touched.
        var mapInfo = LookupScriptMapInfo( documentPath );
        if( mapInfo == null ) {
          return success;
        }

        // Removed first, so that the file's existence afterwards shows that this run produced it.
        LongPathIO.DeleteFile( previewImagesInfoPath );

        var renderInfo = new StageInfo();
        var exslInfo = new StageInfo();
        // The Progress extension is disposed after the transform. The render and exsl stages each
        // get their own StageInfo.
        using( var progressExtension = new Progress( progress, smMemoryThreshold, false, renderInfo, exslInfo ) ) {
          // Resolves to <helper directory>/xsl/create-preview-images.xsl. If the resolver cannot
          // map it, the path is null and loading fails into the outer catch.
          var scriptPath = GetScriptPath( mapInfo, "create-preview-images.xsl" );
          var debugOutputPath = Path.Combine( mDataDirectory, "create-preview-images-debug.xml" );

          // Checked again because MakeTransformWriter opens the debug file inside this directory,
          // and StreamWriter does not create missing directories.
          if( !LongPathIO.DirectoryExists( mDataDirectory ) ) {
            LongPathIO.CreateDirectory( mDataDirectory );
          }

          try {
            var transform = MakeLoadedTransform( scriptPath );
            var argumentList = new XsltArgumentList();
            AddExtensionObjects( argumentList, progress, progressExtension );
            // Parameters are added with an empty namespace URI, so the stylesheet reads them as
            // plain top-level xsl:param names.
            argumentList.AddParam( "ParameterDocumentPath", "", documentPath );
            argumentList.AddParam( "ParameterDocumentWIFPath", "", documentWifPath );
            argumentList.AddParam( "ParameterPreviewDirectoryPath", "", previewDirectoryPath );
            argumentList.AddParam( "ParameterPreviewImagesInfoPath", "", previewImagesInfoPath );

            using( var transformWriter = MakeTransformWriter( debugOutputPath ) ) {
              // The input is only <Empty />, so the stylesheet works from its parameters and
              // extension objects rather than from the input tree.
              using( var inputReader = MakeEmptyReader() ) {
                // Hook up to the XSL message event handler
                XsltMessageEncounteredEventHandler onMessage = Transform_XsltMessageEncountered;
                // The handler is attached to this argument list only, and the finally block
                // detaches it even if the transform throws.
                argumentList.XsltMessageEncountered += onMessage;

                try {
                  transform.Transform( inputReader, argumentList, transformWriter, mResolver );
                } finally {
                  // Remove the event handler for Messages
                  argumentList.XsltMessageEncountered -= onMessage;
                }
              }
            }
          } finally {
            // Runs in a finally block, so the debug output is removed after failures too, unless
            // DebugHelperAdapter is on.
            if( !smDebugXmlAdapter && LongPathIO.FileExists( debugOutputPath ) ) {
              LongPathIO.DeleteFile( debugOutputPath );
            }
          }
        }

        // Success needs both the info file written by the script and a progress that was not
        // aborted.
        if( LongPathIO.FileExists( previewImagesInfoPath ) && !progress.Abort ) {
          success = true;
        }
      } catch( OutOfMemoryException ) {
        throw;
      } catch( Exception exception ) {
        HandleGenericException( exception );
      }

      return success;
    }

    // requests the duplication and transformation of a document
    public bool DuplicateDocumentAndApplySettings( IProgress progress, string documentPath, string duplicateDocumentPath, bool reapplyListTemplates, IDictionary variables, IDictionary conditions, IDictionary conditionExpressions, IList xrefFormats, string documentType ) {
      var success = false;
      Validate();

      try {
        var mapInfo = LookupScriptMapInfo( documentPath );
        if( mapInfo == null ) {
          return success;
        }

        // Deleted first so that the file check below reflects only this run.
        LongPathIO.DeleteFile( duplicateDocumentPath );

        // The helper's reply is ignored here. Success is judged only by whether the duplicate file
        // exists.
        var paramsJson = DuplicateDocumentAndApplySettingsJson.Serialize( documentPath, duplicateDocumentPath, reapplyListTemplates, variables, conditions, conditionExpressions, xrefFormats, documentType );
        Runner.ExecuteHelper( mapInfo, paramsJson );

        if( LongPathIO.FileExists( duplicateDocumentPath ) && !progress.Abort ) {
          success = true;
        }
      } catch( OutOfMemoryException ) {
        throw;
      } catch( Exception exception ) {
        HandleGenericException( exception );
      }

      return success;
    }

    public bool GeneratePDF( IProgress progress, string originalDocument, string documentPath, bool singleFile, IDictionary tocStyles, IDictionary projectFiles, string pdfSettings, string pdfFilePath ) {
      bool success = false;

      Validate();

      try {
        var helperMapInfo = LookupScriptMapInfo( originalDocument );
        if( helperMapInfo != null ) {
          if( LongPathIO.FileExists( pdfFilePath ) ) {
            LongPathIO.DeleteFile( pdfFilePath );
          }

          var paramsJson = GeneratePDFJson.Serialize( originalDocument, documentPath, singleFile, tocStyles, projectFiles, pdfSettings, pdfFilePath );
          // The helper's "result" value is converted with Convert.ToBoolean and becomes the return
          // value directly. No file check is made.
          success = Convert.ToBoolean( Runner.ExecuteHelper( helperMapInfo, paramsJson )[ "result" ] );
        }
      } catch( OutOfMemoryException ) {
        throw;
      } catch( Exception ex ) {
        HandleGenericException( ex );
      }

      // Also reached when no helper is mapped or an exception was logged, so each of those cases
      // produces this warning.
      if( !success ) {
        Log.User.Warn( "PDF not created." );
      }

      return success;
    }

    public bool GeneratePDFWithSaveAs( IProgress progress, string originalDocumentPath, string documentPath, bool singleFile, IDictionary tocStyles, IDictionary projectFiles, string pdfSettings, string pdfFilePath ) {
      // Forwards every argument unchanged. originalDocumentPath picks the helper.
      return GeneratePDF( progress, originalDocumentPath, documentPath, singleFile, tocStyles, projectFiles, pdfSettings, pdfFilePath );
    }

    // Requests to generate a postscript document from a Image Map. The attributes contain
    // the information about the image path and map entries.
    public bool GeneratePostScriptForImage( IProgress progress, Hashtable attributes, string postScriptPath ) {
      bool success = false;
      Validate();

      try {
        // The last four characters are cut from the "path" attribute, which assumes a ".wif"
        // suffix. For example, "figure.png.wif" becomes "figure.png", and the helper is chosen for
        // ".png".
        var documentPath = (string)attributes[ "path" ];
        var documentPathWithoutWifExtension = documentPath.Substring( 0, documentPath.Length - 4 );

        var mapInfo = LookupScriptMapInfo( documentPathWithoutWifExtension );
        if( mapInfo == null ) {
          return success;
        }

        LongPathIO.DeleteFile( postScriptPath );
        // A helper with a Graphics entry renders the PostScript itself. Otherwise the image is
        // rendered with Apache FOP through a generated XSL-FO file.
        if( !string.IsNullOrEmpty( mapInfo.Graphics ) ) {
          var helperParams = GeneratePostscriptForImageJson.Serialize( attributes, postScriptPath );
          Runner.ExecuteHelper( mapInfo, helperParams );
        } else { // Find the Apache FOP engine
          try {
            // The "as" cast yields null if "image-path" is missing or is not a string, and the
            // existence check then takes the warning branch.
            var image = attributes["image-path"] as String;
            if( LongPathIO.FileExists( image ) ) {
              var imageUri = new Uri( image );
              var imageInfo = new ImageInfo( image );

              // Resolves the fop.cmd that ships inside the helper area through the script-entry
              // resolver.
              String filePath = uriExtension.AsFilePath( "wwhelper:apache-fop-2.0/fop.cmd" );

              // Writes a temporary XSL-FO document. For a 640×480 image, the page is 640px by
              // 480px with zero margins, and the image's absolute URI is shown at that same size.
              String tmpConfigFile = System.IO.Path.GetTempFileName();
              using( var streamWriter = new StreamWriter( tmpConfigFile, false, Encoding.UTF8 ) ) {
                streamWriter.Write( string.Format( FOWRAPPER, imageUri.AbsoluteUri, imageInfo.Width, imageInfo.Height ) );
              }

              var process = new Process();
              var startInfo = new ProcessStartInfo();

              // Quoted command line of the form "<fo file>" -ps "<postscript path>", which asks
              // FOP for PostScript output.
              string[] args = {
                String.Format("\"{0}\"", tmpConfigFile),
                "-ps",
                String.Format("\"{0}\"", postScriptPath)
              };

              // Runs in fop.cmd's own directory without a window or shell. WaitForExit blocks with
              // no timeout until FOP finishes.
              startInfo.FileName = filePath;
              startInfo.WorkingDirectory = System.IO.Path.GetDirectoryName( filePath );
              startInfo.Arguments = String.Join( " ", args );

              startInfo.CreateNoWindow = true;
              startInfo.UseShellExecute = false;

              process.StartInfo = startInfo;
              Log.User.Info( $"Calling fo engine to render image to postscript: {filePath}" );
              Log.User.Info( $"With arguments: {startInfo.Arguments}" );
              process.Start();
              process.WaitForExit();
              process.Dispose();
              LongPathIO.DeleteFile( tmpConfigFile );
            } else {
              Log.User.Warn( $"Image not found. Skipping postscript generation for: {image}" );
            }
          } catch( Exception exception ) {
            // Failures in the FOP branch are logged, including inner exceptions, and are not
            // rethrown. The outer method then returns false only because the PostScript file is
            // missing.
            for( Exception ex = exception; ex != null; ex = ex.InnerException ) {
              Log.User.Error( ex.Message );
            }
          }
        }

        if( LongPathIO.FileExists( postScriptPath ) && !progress.Abort ) {
          success = true;
        }
      } catch( OutOfMemoryException ) {
        throw;
      } catch( Exception exception ) {
        HandleGenericException( exception );
      }

      return success;
    }

    // Requests the generation of a PDF from the source document
    // Returns the number of pages converted to postscript
    public long GeneratePostScriptForPDF( IProgress progress, string originalDocumentPath, string documentPath, int pageNumberOffset, bool singleFile, IDictionary tocStyles, IDictionary projectFiles, string postscriptFilePath ) {
      // Returns the page count reported by the helper. It stays 0 when no helper is mapped, when
      // the reply has no "result", or when an exception occurs.
      long pageCount = 0L;
      Validate();

      try {
        var helperMapInfo = LookupScriptMapInfo( originalDocumentPath );
        if( helperMapInfo != null ) {
          if( LongPathIO.FileExists( postscriptFilePath ) ) {
            LongPathIO.DeleteFile( postscriptFilePath );
          }

          var paramsJson = GeneratePostscriptForPDFJson.Serialize( originalDocumentPath, documentPath, pageNumberOffset, singleFile, tocStyles, projectFiles, postscriptFilePath );
          var helperResult = Runner.ExecuteHelper( helperMapInfo, paramsJson );

          // Any "log" text from the helper is copied to the user log with an adapter prefix.
          if( helperResult[ "log" ] != null ) {
            Log.User.Info( $"[HelperAdapter] {helperResult["log"]}" );
          }

          if( helperResult[ "result" ] != null ) {
            // The "result" token is converted to long. A non-numeric value throws and is logged,
            // leaving the count at 0.
            pageCount = (long)helperResult["result"];
          }
        }
      } catch( OutOfMemoryException ) {
        throw;
      } catch( Exception exception ) {
        HandleGenericException( exception );
      }

      if( pageCount == 0 ) {
        Log.User.Warn( "PDF postscript not created." );
      }

      return pageCount;
    }

    // Generate XML output for the source document on a user request. Does not care
    // what the type of the source document is.
    public bool GenerateXML( IProgress progress, string documentPath, string originalDocumentPath, string xmlPath ) {
      bool success = false;
      Validate();

      try {
        // The helper is chosen from originalDocumentPath. documentPath is passed on to the helper
        // as the document to read.
        var mapInfo = LookupScriptMapInfo( originalDocumentPath );
        if( mapInfo == null ) {
          return success;
        }

        LongPathIO.DeleteFile( xmlPath );

        var paramsJson = GenerateXMLJson.Serialize( documentPath, originalDocumentPath, xmlPath );
        Runner.ExecuteHelper( mapInfo, paramsJson );

        if( LongPathIO.FileExists( xmlPath ) && !progress.Abort ) {
          success = true;
        }
      } catch( OutOfMemoryException ) {
        throw;
      } catch( Exception exception ) {
        HandleGenericException( exception );
      }

      return success;
    }

    // Requests to extract the document components from a map file
    public bool GetBookComponents( IProgress progress, string documentPath, IList filesList ) {
      var success = false;

      Validate();

      try {
        var helperMapInfo = LookupScriptMapInfo( documentPath );
        if( helperMapInfo == null ) {
          return success;
        }
        var paramsJson = GetBookComponentsJson.Serialize( documentPath, filesList );
        var helperResult = Runner.ExecuteHelper( helperMapInfo, paramsJson );

        if( helperResult[ "log" ] != null ) {
          Log.User.Info( $"[HelperAdapter] {helperResult["log"]}" );
        }

        if( helperResult[ "result" ] != null ) {
          success = Convert.ToBoolean( helperResult["result"] );
        }

        // Names from params.filesList are appended to the caller's list, which is not cleared
        // first, so earlier entries remain.
        if( helperResult["params"] != null && helperResult["params"]["filesList"] != null ) {
          foreach( var file in helperResult["params"]["filesList"] ) {
            filesList.Add( (string)file );
          }
        }
      } catch( OutOfMemoryException ) {
        throw;
      } catch( Exception exception ) {
        HandleGenericException( exception );
      }

      return success;
    }

    // Requests to extract the document components
    public bool GetDocumentComponents( IProgress progress, IList filePathList, IDictionary conditions, IDictionary conditionExpressions, IDictionary variables, IDictionary paragraphStyles, IDictionary characterStyles, IDictionary tableStyles, IDictionary markerTypes, IDictionary graphicStyles, IDictionary pageStyles, IList xrefsList ) {
      bool success = false;

      Validate();

      try {
        // The helper is chosen from the first file only. An empty list throws inside the try, is
        // logged, and the method returns false.
        var helperMapInfo = LookupScriptMapInfo( filePathList[ 0 ] as string );
        if( helperMapInfo == null ) {
          return success;
        }

        var paramsJson = GetDocumentComponentsJson.Serialize( filePathList, conditions, conditionExpressions, variables, paragraphStyles, characterStyles, tableStyles, markerTypes, graphicStyles, pageStyles, xrefsList );
        var helperResult = Runner.ExecuteHelper( helperMapInfo, paramsJson );

        // Each returned name is added as a key, overwriting any existing value. Style, marker and
        // variable names get an empty value, and conditions get "visible": for example, ["Draft"]
        // gives conditions["Draft"] = "visible".
        if( helperResult["params"] != null ) {
          var paragraphStylesArray = (Newtonsoft.Json.Linq.JArray)helperResult["params"]["paragraphStyles"];
          if( paragraphStylesArray != null ) {
            foreach( var style in paragraphStylesArray ) {
              paragraphStyles[(string)style] = "";
            }
          }

          var characterStylesArray = (Newtonsoft.Json.Linq.JArray)helperResult["params"]["characterStyles"];
          if( characterStylesArray != null ) {
            foreach( var style in characterStylesArray ) {
              characterStyles[(string)style] = "";
            }
          }

          var tableStylesArray = (Newtonsoft.Json.Linq.JArray)helperResult["params"]["tableStyles"];
          if( tableStylesArray != null ) {
            foreach( var style in tableStylesArray ) {
              tableStyles[(string)style] = "";
            }
          }

          var markerTypesArray = (Newtonsoft.Json.Linq.JArray)helperResult["params"]["markerTypes"];
          if( markerTypesArray != null ) {
            foreach( var style in markerTypesArray ) {
              markerTypes[(string)style] = "";
            }
          }

          var graphicStylesArray = (Newtonsoft.Json.Linq.JArray)helperResult["params"]["graphicStyles"];
          if( graphicStylesArray != null ) {
            foreach( var style in graphicStylesArray ) {
              graphicStyles[(string)style] = "";
            }
          }

          var pageStylesArray = (Newtonsoft.Json.Linq.JArray)helperResult["params"]["pageStyles"];
          if( pageStylesArray != null ) {
            foreach( var style in pageStylesArray ) {
              pageStyles[(string)style] = "";
            }
          }

          var conditionsArray = (Newtonsoft.Json.Linq.JArray)helperResult["params"]["conditions"];
          if( conditionsArray != null ) {
            foreach( var condition in conditionsArray ) {
              conditions[(string)condition] = "visible";
            }
          }

          var variablesArray = (Newtonsoft.Json.Linq.JArray)helperResult["params"]["variables"];
          if( variablesArray != null ) {
            foreach( var variable in variablesArray ) {
              variables[(string)variable] = "";
            }
          }
        }

        // The log is written after the dictionaries are filled, whatever the result.
        if( helperResult["log"] != null ) {
          Log.User.Info( $"[HelperAdapter] {helperResult["log"]}" );
        }

        if( helperResult["result"] != null ) {
          success = Convert.ToBoolean( helperResult["result"] );
        }
      } catch( OutOfMemoryException ) {
        throw;
      } catch( Exception exception ) {
        HandleGenericException( exception );
      }

      return success;
    }

    /// <summary>
    /// Collects the files that a document includes, as reported by its helper, and leaves out the
    /// document itself.
    /// </summary>
    public bool GetFileIncludes( String path, IList includes ) {
      var success = false;

      Validate();

      try {
        var helperMapInfo = LookupScriptMapInfo( path );
        if( helperMapInfo == null ) {
          return success;
        }

        var paramsJson = GetFileIncludesJson.Serialize( path );
        var helperResult = Runner.ExecuteHelper( helperMapInfo, paramsJson );

        if( helperResult["params"] != null ) {
          // Nothing is added, and success stays false, when the reply has no "params" object.
          var includesArray = (Newtonsoft.Json.Linq.JArray)helperResult["params"]["includes"];
          if( includesArray != null ) {
            foreach( var include in includesArray ) {
              var includeString = (string)include;

              // Don't add to the list the actual file being looked at
              if( !string.Equals( System.IO.Path.GetFullPath( path ), System.IO.Path.GetFullPath( includeString ), StringComparison.OrdinalIgnoreCase ) ) {
                includes.Add( includeString );
              }
            }
          }
          // "result" is read only when "params" exists, so a reply without "params" returns false
          // even if it carries a result.
          if( helperResult["result"] != null ) {
            success = Convert.ToBoolean( helperResult["result"] );
          }
        }
      } catch( OutOfMemoryException ) {
        throw;
      } catch( Exception exception ) {
        HandleGenericException( exception );
      }

      return success;
    }

    // Called to determine if a document (filePath) is a "document" as presented by the framework
    // Documents are root level objects with WIF with documents that are source in a Book or Map
    public DocumentEntry.DocumentType GetDocumentType( IProgress progress, string documentPath ) {
      // A document counts as a Book only when GetBookComponents succeeds. The collected file list
      // is thrown away.
      var list = new ArrayList();
      if( GetBookComponents( progress, documentPath, list ) ) {
        return DocumentEntry.DocumentType.Book;
      }

      return DocumentEntry.DocumentType.Topic;
    }

    // Collect the helper directory uris that the uri mapper can resolve
    private List<string> GetPossibleScriptEntryDirectoryUriStrings( IUriMapper uriMapper ) {
      var result = new List<string>();

      // Collects the names of the subdirectories under every location that "wwhelperadapter:" maps
      // to. Names are deduplicated case-insensitively, so the same helper found in two locations
      // appears once, and a location that fails is skipped.
      var mappedUris = uriMapper.PossibleMappedUris( "wwhelperadapter:" );
      var helperNames = new Dictionary<string, bool>( StringComparer.OrdinalIgnoreCase );
      foreach( var mappedUri in mappedUris ) {
        try {
          var path = mappedUri.LocalPath;
          if( LongPathIO.DirectoryExists( path ) ) {
            var helperPaths = LongPathIO.GetDirectories( path );
            foreach( var helperPath in helperPaths ) {
              var helperName = System.IO.Path.GetFileName( helperPath );
              if( !helperNames.ContainsKey( helperName ) ) {
                helperNames.Add( helperName, true );
              }
            }
          }
        } catch {
        }
      }

      // Each helper name is resolved against this base, so it replaces the last segment. A name
      // that cannot form a URI is skipped.
      var resultUriBase = new Uri( "wwhelperadapter:dummy.component" );
      foreach( var helperName in helperNames.Keys ) {
        try {
          result.Add( new Uri( resultUriBase, helperName ).ToString() );
        } catch {
        }
      }

      return result;
    }

    // Get all the files with the name "fileName" that belongs to the "directory"
    internal List<string> GetHelperPaths( params string[] pathComponents ) {
      // For each helper, no components gives the helper's own directory. Otherwise each component
      // is resolved against the previous result, so a directory component needs a trailing slash:
      // "xsl/" then "a.xsl" gives <helper>/xsl/a.xsl.
      var paths = new List<string>();

      foreach( var uriString in mPossibleScriptEntryUriStrings ) {
        Uri uri;

        if( pathComponents.Length == 0 ) {
          uri = new Uri( uriString );
        } else {
          uri = new Uri( uriString + "/dummy.component" );
          foreach( var pathComponent in pathComponents ) {
            uri = new Uri( uri, pathComponent );
          }
        }

        var path = mScriptEntryResolver.ResolveAbsoluteUri( uri.ToString() );
        if( path != null ) {
          var localFilePath = path.LocalPath;
          // Only paths that exist locally are kept, so the list holds at most one entry per helper
          // and may be empty.
          if( ( LongPathIO.FileExists( localFilePath ) ) || ( LongPathIO.DirectoryExists( localFilePath ) ) ) {
            paths.Add( localFilePath );
          }
        }
      }

      return paths;
    }

    // Get all the files with the name "fileName" that belongs to the "directory"
    internal List<string> GetScriptEntryPaths( params string[] pathComponents ) {
      // Resolves the same candidate paths as GetHelperPaths and likewise keeps only existing files
      // or directories.
      var paths = new List<string>();

      foreach( var uriString in mPossibleScriptEntryUriStrings ) {
        Uri uri;

        if( pathComponents.Length == 0 ) {
          uri = new Uri( uriString );
        } else {
          uri = new Uri( uriString + "/dummy.component" );
          foreach( var pathComponent in pathComponents ) {
            uri = new Uri( uri, pathComponent );
          }
        }

        var path = mScriptEntryResolver.ResolveAbsoluteUri( uri.ToString() );
        if( path != null ) {
          var localFilePath = path.LocalPath;
          if( LongPathIO.FileExists( localFilePath ) ) {
            paths.Add( localFilePath );
          } else if( LongPathIO.DirectoryExists( localFilePath ) ) {
            paths.Add( localFilePath );
          }
        }
      }

      return paths;
    }

    // Get fully qualified path based on information in the helper map and the script name
    internal string GetScriptPath( HelperMapInfo helperMapInfo, string scriptName ) {
      string scriptPath = null;

      // The script is resolved as "xsl/<scriptName>" relative to the helper's directory URI and
      // then mapped to a local path. The method returns null when the resolver gives nothing.
      var uri = new Uri( new Uri( helperMapInfo.DirectoryUriAsString ), String.Format( "{0}/{1}", "xsl", scriptName ) );
      var resolved = mScriptEntryResolver.ResolveAbsoluteUri( uri.ToString() );
      if( resolved != null ) {
        scriptPath = resolved.LocalPath;
      }

      return scriptPath;
    }

    // Method called to forward exception to the log
    private void HandleGenericException( Exception exception ) {
      // Logs the message of the exception and of each inner exception, outermost first.
      for( ; exception != null; exception = exception.InnerException ) {
        Log.User.Error( exception.Message );
      }
    }

    // Map the documnet extensions to scripts
    private HelperMapInfo LookupScriptMapInfo( string path ) {
      var workingPath = path;
      // A trailing "wif" is stripped so that the helper is chosen from the inner extension. For
      // example, "guide.md.wif" becomes "guide.md", and HelperMap.Find receives ".md".
      if( workingPath.EndsWith( "wif" ) ) {
        workingPath = workingPath.Substring( 0, workingPath.Length - ".wif".Length );
      }

      return mHelperMap.Find( System.IO.Path.GetExtension( workingPath ) );
    }

    // msdn.microsoft.com/en-us/library/system.xml.xsl.xslcompiledtransform.aspx
    private XmlReader MakeXslReader( string path ) {
      // Stylesheets are read with DTDs ignored. External resources are fetched using the current
      // user's default credentials.
      var resolver = new XmlUrlResolver();
      var readerSettings = new XmlReaderSettings();

      resolver.Credentials = CredentialCache.DefaultCredentials;
      readerSettings.DtdProcessing = DtdProcessing.Ignore;
      readerSettings.XmlResolver = resolver;

      return XmlReader.Create( path, readerSettings );
    }

    // make an empty reader
    private static XmlReader MakeEmptyReader() {
      // The string is parsed as an element fragment, so no XML declaration or document setup is
      // needed.
      var input = "<Empty />";

      var namespaceManager = new XmlNamespaceManager( new NameTable() );
      var parserContext = new XmlParserContext( null, namespaceManager, null, XmlSpace.None );
      return new XmlTextReader( input, XmlNodeType.Element, parserContext );
    }

    // make an output stream for an XSLT that we need to write to a local file
    private static XmlTextWriter MakeTransformWriter( string path ) {
      // The caller must dispose the writer, which also closes the underlying stream. Output is
      // written without indentation.
      return new XmlTextWriter( new StreamWriter( path ) ) { Formatting = Formatting.None };
    }

    // outfits an xsl transform with our settings
    private XslCompiledTransform MakeLoadedTransform( string path ) {
      using( var reader = MakeXslReader( path ) ) {
        // Enables the document() function and embedded script in stylesheets. Imports and includes
        // are resolved through mResolver.
        var xsltSettings = new XsltSettings( true, true );
        var transform = new XslCompiledTransform( smDebugXSLTransforms );
        transform.Load( reader, xsltSettings, mResolver );
        return transform;
      }
    }

    // navigate to a discussion
    public bool NavigateDiscussion( string docPath, string uniqueID ) {
      // Opens the document with its associated application. The Process handle is released at
      // once, and any launch error is traced, giving false.
      if( LongPathIO.FileExists( docPath ) ) {
        try {
          var processStartInfo = new ProcessStartInfo( docPath );
          using( Process.Start( processStartInfo ) ) {
          }
          return true;
        } catch( Exception exception ) {
          Trace.WriteLine( exception.Message );
        }
      }
      // Don't navigate, because the specified unique ID was not found.
      return false;
    }

    /// <summary>
    /// On an explicit dispose, the license is released and the data directory is deleted
    /// recursively. The license reference is cleared on both paths.
    /// </summary>
    protected override void OnDispose( bool disposing ) {
      if( disposing ) {
        if( mLicense != null ) {
          mLicense.Dispose();
        }
        if( LongPathIO.DirectoryExists( mDataDirectory ) ) {
          FileUtil.DeleteDirectory( mDataDirectory, true, false );
        }
      }

      mLicense = null;
    }

    private void OnUpdateStatus( int min, int max, int current, string[] message ) {
      // Raised only when there is a subscriber.
      UpdateStatus?.Invoke( new StatusUpdateArgs( min, max, current, message ) );
    }

    // Re-anchor a discussion in a PDF document
    // Return the new unique ID and path
    public bool ReanchorDiscussion( out string uniquePath, out string uniqueID ) {
      // These values are returned to the form so the form can link to the discussion.
      uniquePath = string.Empty;
      uniqueID = string.Empty;
      // Don't re-anchor
      return false;
    }

    // stop everything
    public void Stop() {
      mStop = true;
    }

    // Are we stopped?
    public bool Stopped() {
      return mStop;
    }

    // Called after CheckUniqueIDs has been called for all documents, and
    // the Xml Adapter still has all documents locked.  For those files
    // that returned false in CheckUniqueIDs, this function will be called.
    public bool UpdateUniqueIDs( string docPath, Hashtable uniqueIDsHash ) {
      // Processed UIDs are returned to the generator
      return true;
    }

    // Called after constructor, to be sure that final information is valid
    // otherwise this would never be called!  For initial captures, like
    // checksumming information, use Constructor
    public bool Validate() {
      return true;
    }

    #region ISyveTiaLicensedProduct Members

    public ISyveTiaLicensedApplication Application => mApplication;

    public string Checksum {
      get {
        if( mChecksum == null ) {
          // Joins the entry-assembly version, this assembly's version and the ordered
          // configuration entries with "-", then takes the MD5 checksum. The value is cached until
          // Create resets it, so configuration changes after the first read do not change it.
          var workingName = new List<string> { $"{Assembly.GetEntryAssembly().GetName().Version}", $"{Assembly.GetExecutingAssembly().GetName().Version}" };
          var workingConfiguration = ToolAdapterUtilities.ConfigurationToOrderedList( Configuration );
          workingName.AddRange( workingConfiguration );
          var workingString = string.Join( "-", workingName.ToArray() );
          mChecksum = ToolAdapterUtilities.StringToMD5Checksum( workingString );
        }
        return mChecksum;
      }
    }

    public Dictionary<string, string> Configuration => mConfiguration;

    public Dictionary<string, string> DefaultConfiguration => smDefaultConfiguration;

    /// <summary>
    /// False when no license object is held.
    /// </summary>
    public bool EvaluationLicense {
      get {
        var evaluationLicense = false;

        if( mLicense != null ) {
          evaluationLicense = mLicense.IsEvaluationKey;
        }

        return evaluationLicense;
      }
    }

    public string Name => mToolName;

    public int PluginID => mPluginID;

    public int PluginVersion => mPluginVersion;

    public string ProductName => mToolName;

    internal ExtendedUrlResolver ScriptEntryResolver => mScriptEntryResolver;

    internal string DataDirectory => mDataDirectory;

    /// <summary>
    /// False when no license object is held.
    /// </summary>
    public bool TemporaryLicense {
      get {
        var temporaryLicense = false;

        if( mLicense != null ) {
          temporaryLicense = mLicense.IsTemporary;
        }

        return temporaryLicense;
      }
    }

    #endregion ISyveTiaLicensedProduct Members

    /// <summary>
    /// XSL-FO template with {0} as the image URI and {1} and {2} as its width and height in pixels.
    /// It defines one page sized to the image, holding one block that displays the graphic at that
    /// size.
    /// </summary>
    private static string FOWRAPPER = @"<?xml version=""1.0"" encoding=""utf-8""?>
         <root xmlns=""http://www.w3.org/1999/XSL/Format"">
          <layout-master-set>
           <simple-page-master master-name=""default""
                               margin-right=""0cm""
                               margin-left=""0cm""
                               margin-bottom=""0cm""
                               margin-top=""0cm""
                               page-width=""{1}px""
                               page-height=""{2}px"">
            <region-body margin-top=""0cm""/>
           </simple-page-master>
          </layout-master-set>

          <page-sequence master-reference=""default"">
           <flow flow-name=""xsl-region-body"">
            <block text-align=""left"">
             <external-graphic content-width=""{1}px"" content-height=""{2}px"" src=""{0}"" />
            </block>
           </flow>
          </page-sequence>
         </root>";
  }
}
