/*
 * Wraps the native DRIVER_INFO_3 layout in a class whose properties read and write the struct's
 * fields directly. A caller fills in a driver description, and Printer.AddDriver passes the inner
 * struct by reference to AddPrinterDriver at level 3. Nothing is cached: each getter returns what
 * is in the struct and each setter overwrites it.
 */
using System;
using System.Runtime.InteropServices;

namespace SyveTia.RasterizerHelper
{
    /// <summary>
    /// Driver info class
    /// </summary>
    public sealed class DriverInfo
    {
        /// <summary>
        /// Internal so Printer can pass this field itself by ref to the native call; a copy of the
        /// struct would not carry later property changes.
        /// </summary>
        internal DRIVER_INFO_3 mDriverInfo_3;

        #region construction

        /// <summary>
        /// default constructor
        /// </summary>
        public DriverInfo()
        {
            // A new struct starts with every string null and cVersion zero; the assignments below
            // set the version and restate the nulls.
            mDriverInfo_3 = new DRIVER_INFO_3();

            // Defaults
            Version = 3;
            // Each null string is marshalled as a null pointer, so any field left unset reaches
            // AddPrinterDriver as absent rather than as an empty string.
            Name = null;				// Driver Description
            Environment = null;			// Name of the Driver Environment e.g. "Windows NT Intel".
            DataFile = null;			// PPD file
            ConfigFile = null;			// PS5UI.DLL
            HelpFile = null;			// PSCRIPT.HLP
            DependentFiles = null;		// PSCRIPT.NTF,PSCRIPT5.DLL\0\0\0
            MonitorName = null;			// Not used;
            DefaultDataType = null;		// RAW
        }

        #endregion construction
        
        #region particular properties
        

        #region Version property

        /// <summary>
        /// Driver version property
        /// </summary>
        public uint Version
        {
            // Version maps onto cVersion; uint and UInt32 are the same type, so no conversion
            // happens.
            get { return mDriverInfo_3.cVersion; }
            set { mDriverInfo_3.cVersion = value; }
        }

        #endregion Version property
        
        #region Name property

        /// <summary>
        /// Driver name property
        /// </summary>
        public string Name
        {
            get { return mDriverInfo_3.pName; }
            set { mDriverInfo_3.pName = value; }
        }

        #endregion Name property

        #region Environment property

        /// <summary>
        /// Driver environment property
        /// </summary>
        public string Environment
        {
            get { return mDriverInfo_3.pEnvironment; }
            set { mDriverInfo_3.pEnvironment = value; }
        }

        #endregion Environment property

        #region DriverPath property

        /// <summary>
        /// Driver path property
        /// </summary>
        public string DriverPath
        {
            // DriverPath is not assigned in the constructor, so it stays null from the new struct
            // until set here.
            get { return mDriverInfo_3.pDriverPath; }
            set { mDriverInfo_3.pDriverPath = value; }
        }

        #endregion DriverPath property

        #region DataFile property

        /// <summary>
        /// Data file proeprty
        /// </summary>
        public string DataFile
        {
            get { return mDriverInfo_3.pDataFile; }
            set { mDriverInfo_3.pDataFile = value; }
        }

        #endregion DataFile property

        #region ConfigFile property

        /// <summary>
        /// Configuration file property
        /// </summary>
        public string ConfigFile
        {
            get { return mDriverInfo_3.pConfigFile; }
            set { mDriverInfo_3.pConfigFile = value; }
        }

        #endregion ConfigFile property

        #region HelpFile property

        /// <summary>
        /// Help file property
        /// </summary>
        public string HelpFile
        {
            get { return mDriverInfo_3.pHelpFile; }
            set { mDriverInfo_3.pHelpFile = value; }
        }

        #endregion HelpFile property

        #region DependentFiles property

        /// <summary>
        /// Dependent file property
        /// </summary>
        public string DependentFiles
        {
            get { return mDriverInfo_3.pDependentFiles; }
            set { mDriverInfo_3.pDependentFiles = value; }
        }

        #endregion DependentFiles property

        #region MonitorName property

        /// <summary>
        /// Monitor name property
        /// </summary>
        public string MonitorName
        {
            get { return mDriverInfo_3.pMonitorName; }
            set { mDriverInfo_3.pMonitorName = value; }
        }

        #endregion MonitorName property

        #region DefaultDataType property

        /// <summary>
        /// Default data type property
        /// </summary>
        public string DefaultDataType
        {
            get { return mDriverInfo_3.pDefaultDataType; }
            set { mDriverInfo_3.pDefaultDataType = value; }
        }

        #endregion DefaultDataType property


        #endregion particular properties

        #region driver info structure

        /// <summary>
        /// Sequential layout with CharSet.Auto marshals each string field as a pointer to a
        /// null-terminated string of the same width as the CharSet.Auto import of AddPrinterDriver.
        /// The field order is the native order, so inserting or reordering fields would shift what
        /// the spooler reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct DRIVER_INFO_3
        {
            /// <summary>
            /// The leading version number comes before the string pointers, as in the native
            /// struct.
            /// </summary>
            public UInt32 cVersion;
            public string pName;
            public string pEnvironment;
            public string pDriverPath;
            public string pDataFile;
            public string pConfigFile;
            public string pHelpFile;
            public string pDependentFiles;
            public string pMonitorName;
            public string pDefaultDataType;
        }
        #endregion driver info structure
    }
}
