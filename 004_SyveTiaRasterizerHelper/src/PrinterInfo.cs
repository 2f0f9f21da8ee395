/*
 * Holds a PRINTER_INFO_2 struct and exposes its fields as properties that read and write the
 * struct in place. A caller describes a printer, and Printer.AddPrinter passes the inner struct by
 * reference at level 2. ServerName, Status, Jobs and AveragePPM have getters only, so through this
 * class they keep the values the new struct starts with. The two IntPtr properties carry raw
 * native pointers; this class neither allocates nor frees the memory behind them.
 */
using System;
using System.Runtime.InteropServices;

namespace SyveTia.RasterizerHelper
{
    /// <summary>
    /// printer info implementation
    /// </summary>
    public sealed class PrinterInfo
    {
        /// <summary>
        /// Internal so Printer can pass this field itself by ref to AddPrinter; a copy would not be
        /// what the spooler reads.
        /// </summary>
        internal PRINTER_INFO_2 mPrinterInfo;

        #region particular properties

        /// <summary>
        /// Server name property
        /// </summary>
        public string ServerName { get { return mPrinterInfo.pServerName; } }

        /// <summary>
        /// Printer name property
        /// </summary>
        public string PrinterName
        {
            get { return mPrinterInfo.pPrinterName; }
            set { mPrinterInfo.pPrinterName = value; }
        }

        /// <summary>
        /// Share name property.
        /// </summary>
        public string ShareName
        {
            get { return mPrinterInfo.pShareName; }
            set { mPrinterInfo.pShareName = value; }
        }

        /// <summary>
        /// Port name property.
        /// </summary>
        public string PortName
        {
            get { return mPrinterInfo.pPortName; }
            set { mPrinterInfo.pPortName = value; }
        }

        /// <summary>
        /// Driver name property.
        /// </summary>
        public string DriverName
        {
            get { return mPrinterInfo.pDriverName; }
            set { mPrinterInfo.pDriverName = value; }
        }

        /// <summary>
        /// Comment property.
        /// </summary>
        public string Comment
        {
            get{ return mPrinterInfo.pComment; }
            set{ mPrinterInfo.pComment = value;}
        }

        /// <summary>
        /// Location property.
        /// </summary>
        public string Location
        {
            get { return mPrinterInfo.pLocation; }
            set { mPrinterInfo.pLocation = value; }
        }

        /// <summary>
        /// Device mode property.
        /// </summary>
        public IntPtr DevMode
        {
            // Either IntPtr.Zero, as the constructor sets it, or a pointer to a native DEVMODE
            // block that must stay valid until AddPrinter has been called.
            get { return mPrinterInfo.pDevMode; }
            set { mPrinterInfo.pDevMode = value; }
        }

        /// <summary>
        /// Separator file property
        /// </summary>
        public string SepFile
        {
            get { return mPrinterInfo.pSepFile; }
            set { mPrinterInfo.pSepFile = value; }
        }

        /// <summary>
        /// Print processor property.
        /// </summary>
        public string PrintProcessor
        {
            get { return mPrinterInfo.pPrintProcessor; }
            set { mPrinterInfo.pPrintProcessor = value; }
        }

        /// <summary>
        /// Data type property.
        /// </summary>
        public string Datatype
        {
            get { return mPrinterInfo.pDatatype; }
            set { mPrinterInfo.pDatatype = value; }
        }

        /// <summary>
        /// Parameter property.
        /// </summary>
        public string Parameters
        {
            get { return mPrinterInfo.pParameters; }
            set { mPrinterInfo.pParameters = value; }
        }

        /// <summary>
        /// Security descriptor property.
        /// </summary>
        public IntPtr SecurityDescriptor
        {
            // Same ownership as DevMode: a native security descriptor pointer, or zero to send
            // none.
            get { return mPrinterInfo.pSecurityDescriptor; }
            set { mPrinterInfo.pSecurityDescriptor = value; }
        }

        /// <summary>
        /// Attribute property.
        /// </summary>
        public uint Attributes
        {
            // Copied to the spooler as a raw bit set; no check is made here on which bits are set.
            get { return mPrinterInfo.Attributes; }
            set { mPrinterInfo.Attributes = value; }
        }

        /// <summary>
        /// Priority property.
        /// </summary>
        public uint Priority
        {
            // This and the numeric properties below are plain values copied into the struct; left
            // unset they stay zero from the new struct.
            get { return mPrinterInfo.Priority; }
            set { mPrinterInfo.Priority = value; }
        }

        /// <summary>
        /// Default priority property.
        /// </summary>
        public uint DefaultPriority
        {
            get { return mPrinterInfo.DefaultPriority; }
            set { mPrinterInfo.DefaultPriority = value; }
        }

        /// <summary>
        /// Start time property.
        /// </summary>
        public uint StartTime
        {
            // StartTime and UntilTime are passed through as given, with no unit conversion in this
            // class.
            get{ return mPrinterInfo.StartTime;	}
            set{ mPrinterInfo.StartTime = value; }
        }

        /// <summary>
        /// Until time property.
        /// </summary>
        public uint UntilTime
        {
            get{ return mPrinterInfo.UntilTime;	}
            set{ mPrinterInfo.UntilTime = value; }
        }

        /// <summary>
        /// Status property.
        /// </summary>
        public uint Status{ get{ return mPrinterInfo.Status; } }

        /// <summary>
        /// Jobs property.
        /// </summary>
        public uint Jobs{ get { return mPrinterInfo.cJobs; } }

        /// <summary>
        /// Average ppm property
        /// </summary>
        public uint AveragePPM{ get { return mPrinterInfo.AveragePPM; } }

        #endregion particular properties

        #region construction

        /// <summary>
        /// default constructor.
        /// </summary>
        public PrinterInfo()
        {
            // The new struct already has null strings, zero pointers and zero numbers; the
            // assignments restate that for the string and pointer fields, while the numeric fields
            // rely on the default.
            mPrinterInfo = new PRINTER_INFO_2();
            mPrinterInfo.pComment = null;
            mPrinterInfo.pServerName= null;
            mPrinterInfo.pPrinterName= null;
            mPrinterInfo.pShareName= null;
            mPrinterInfo.pPortName= null;
            mPrinterInfo.pDriverName= null;
            mPrinterInfo.pComment= null;
            mPrinterInfo.pLocation= null;
            mPrinterInfo.pDevMode= IntPtr.Zero;
            mPrinterInfo.pSepFile= null;
            mPrinterInfo.pPrintProcessor= null;
            mPrinterInfo.pDatatype= null;
            mPrinterInfo.pParameters= null;
            mPrinterInfo.pSecurityDescriptor= IntPtr.Zero;
        }

        #endregion construction

        #region PRINTER_INFO_2 structure

        /// <summary>
        /// Sequential layout with CharSet.Auto matches the AddPrinter import; each string field is
        /// marshalled as a pointer to a null-terminated string, and the field order is the native
        /// order, so fields must not be reordered.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		internal struct PRINTER_INFO_2 
		{
			public string pServerName;
			public string pPrinterName;
			public string pShareName;
			public string pPortName;
			public string pDriverName;
			public string pComment;
			public string pLocation;
			public IntPtr pDevMode;
			public string pSepFile;
			public string pPrintProcessor;
			public string pDatatype;
			public string pParameters;
			public IntPtr pSecurityDescriptor;
			/// <summary>
			/// The numeric members follow the pointer members exactly as in the native struct;
			/// Status, cJobs and AveragePPM are only read back through this class.
			/// </summary>
			public uint Attributes;
			public uint Priority;
			public uint DefaultPriority;
			public uint StartTime;
			public uint UntilTime;
			public uint Status;
			public uint cJobs;
			public uint AveragePPM;
		}
		#endregion PRINTER_INFO_2 structure

    }
}
