/*
 * Calls the Windows spooler in winspool.drv through P/Invoke to open and close printers, add
 * printers and drivers, delete drivers and look up the driver directory. An instance owns at most
 * one printer handle: the public constructor opens it by name at once, IsOpen reports whether a
 * handle is held, and Close releases it and clears the field. Static helpers pass the native
 * structs held inside PrinterInfo and DriverInfo by reference, with the info level (2 or 3)
 * matching each struct. Failures come back as false, an empty string or, from AddPrinter, a
 * Printer whose IsOpen is false, rather than as exceptions.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace SyveTia.RasterizerHelper
{
    /// <summary>
    /// printer interop implementation
    /// </summary>
    public class Printer
    {
        #region prinvoke methods

        /// <summary>
        /// Open specified printer and give a handle
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinter", SetLastError = true, CharSet = CharSet.Auto, ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
		static extern int OpenPrinter(string szPrinter,out IntPtr hPrinter, ref PRINTER_DEFAULTS pd );

        /// <summary>
        /// Close specified printer
        /// </summary>
		[DllImport("winspool.drv", EntryPoint = "ClosePrinter", SetLastError = true, CharSet = CharSet.Auto,ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>
        /// Create new installable printer driver
        /// </summary>
		[DllImport("winspool.drv", EntryPoint = "AddPrinter", SetLastError = true, CharSet = CharSet.Auto, ExactSpelling = false, CallingConvention = CallingConvention.StdCall)]
		static extern IntPtr AddPrinter(string pName, UInt32 Level, ref PrinterInfo.PRINTER_INFO_2 pPrinter);

        /// <summary>
        /// Install driver.
        /// </summary>
		[DllImport("winspool.drv", EntryPoint="AddPrinterDriver", CharSet=CharSet.Auto)]
		static extern int AddPrinterDriver(string pName, UInt32 level, ref DriverInfo.DRIVER_INFO_3 pDriverInfo);

        /// <summary>
        /// Remove specified printer driver.
        /// </summary>
		[DllImport("winspool.drv", EntryPoint="DeletePrinterDriverA", CharSet=CharSet.Ansi)]
		static extern int DeletePrinterDriver(string pName, string pEnvironment, string pDriverName);

        /// <summary>
        /// GetPrinterDriverDirectory
        /// </summary>
		[DllImport("winspool.drv", EntryPoint="GetPrinterDriverDirectoryA", CharSet=CharSet.Ansi)]
		static extern int GetPrinterDriverDirectory(string pName, string pEnvironment, UInt32 level, System.Text.StringBuilder pDriverDirectory, UInt32 cbBuf, ref int pcbNeeded);

        #endregion prinvoke methods

        #region private member
        /// <summary>
        /// Set only by the public constructor; a Printer built from an AddPrinter handle leaves it
        /// null and never calls Open.
        /// </summary>
        private readonly string mPrinterName;
        /// <summary>
        /// Spooler handle owned by this instance; IntPtr.Zero means none is held, which both IsOpen
        /// and Close rely on.
        /// </summary>
        private IntPtr mHprinter;
        #endregion private member

        #region properties
        public bool IsOpen { get { return mHprinter != IntPtr.Zero; } }
        #endregion properties
        #region constructors
        
        /// <summary>
        /// default private constructor
        /// </summary>
        /// <param name="printerHandle">printer handle</param>
        private Printer(IntPtr printerHandle)
        {
            // Takes over a handle already returned by the native AddPrinter, so no OpenPrinter
            // call is made; a zero handle gives an instance whose IsOpen is false.
            mHprinter = printerHandle;
        }

        /// <summary>
        /// public constructor.
        /// </summary>
        /// <param name="printerName">Printer name</param>
        public Printer(string printerName)
        {
            // Cleared first so IsOpen is false until OpenPrinter writes a handle.
            mHprinter = IntPtr.Zero;
            mPrinterName = printerName; // No Null allowed to OpenPrinter function
            // The success flag from Open is dropped; callers learn the outcome from IsOpen, as
            // IsPrinterInstalled does.
            Open();
        }
        #endregion

        #region printer attributes

        #region printer defaults structure

		/// <summary>
		/// Passed by ref to OpenPrinter; the two pointer fields are IntPtr so they can be sent as
		/// null pointers, and the field order follows the native layout.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct PRINTER_DEFAULTS
		{
			public IntPtr pDatatype;
			public IntPtr pDevMode;
			public PrinterAccess DesiredAccess;
		};
		#endregion printer defaults structure

        #region printer access enumeration

		/// <summary>
		/// Access-right bit flags combined with OR; PrinterAllAccess works out to 0x000F0000 | 0x4
		/// | 0x8 = 0x000F000C.
		/// </summary>
		public enum PrinterAccess : int
		{
			ServerAdmin				= 0x00000001,
			ServerEnum				= 0x00000002,
			PrinterAdmin			= 0x00000004,
			PrinterUse				= 0x00000008,
			JobAdmin				= 0x00000010,
			JobRead					= 0x00000020,
			StandardRightsRequired	= 0x000F0000,
			PrinterAllAccess		= StandardRightsRequired | PrinterAdmin | PrinterUse
		}
        #endregion printer access enumeration

        #region DEVMODE structure

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct DEVMODE
        {	
	        string dmDeviceName;
	        short dmSpecVersion;
	        short dmDriverVersion;
	        short dmSize;
	        short dmDriverExtra;
	        int dmFields;
	        short dmOrientation;
	        short dmPaperSize;
	        short dmPaperLength;
	        short dmPaperWidth;
	        short dmScale;
	        short dmCopies;
	        short dmDefaultSource;
	        short dmPrintQuality;
	        short dmColor;
	        short dmDuplex;
	        short dmYResolution;
	        short dmTTOption;
	        short dmCollate;
	        string dmFormName;
	        short dmUnusedPadding;
	        int dmBitsPerPel;
	        int dmPelsWidth;
	        int dmPelsHeight;
	        int dmDisplayFlags;
	        int dmDisplayFrequency;
	    }
	    #endregion DEVMODE structure

        #endregion printer attributes
		
		#region public methods

        #region open printer

        /// <summary>
        /// Open printer
        /// </summary>
        /// <returns>open situatin</returns>
		private bool Open()
		{
			PRINTER_DEFAULTS pd = new PRINTER_DEFAULTS();
			// Requests administer and use rights plus the standard required rights; an account
			// lacking them may fail the open, and IsPrinterInstalled then reports false even for
			// an existing printer.
			pd.DesiredAccess = PrinterAccess.PrinterAllAccess;
			pd.pDatatype= IntPtr.Zero;
			pd.pDevMode= IntPtr.Zero;
			// A nonzero result means success; the handle is written straight into mHprinter
			// through the out parameter.
			return OpenPrinter(mPrinterName,out mHprinter,ref pd) != 0;
		}
        #endregion open printer

        #region close printer

        /// <summary>
        /// close printer.
        /// </summary>
		public void Close()
		{
            // The guard makes a second call to Close do nothing.
            if (mHprinter != IntPtr.Zero)
            {
                // The result is ignored: ClosePrinter may occasionally return false
                // although the handle is released.
                ClosePrinter(mHprinter);
                // Clearing the field marks the instance closed, so IsOpen turns false and the same
                // handle is never passed to ClosePrinter twice.
                mHprinter = IntPtr.Zero;
            }
		}

        #endregion close printer

        #region is printer installed

        /// <summary>
        /// check if printer is installed or not
        /// </summary>
        /// <param name="printerName">printer name</param>
        /// <returns>installed or not</returns>
        public static bool IsPrinterInstalled(string printerName)
        {
            bool bret = false;

            // Constructing the Printer attempts the open; success is taken as proof that a printer
            // of that name exists and can be opened with the requested rights.
            Printer printer = new Printer(printerName);
            if (printer.IsOpen)
            {
                bret = true;
                // Releases the handle at once, since the instance is discarded after this check;
                // when the open failed there is nothing to close.
                printer.Close();
            }
            return bret;
        }

        #endregion is printer installed

        #region driver directory

        /// <summary>
        /// get driver directory
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="environment"></param>
        /// <returns>driver directory of printer</returns>
        public static string GetDriverDirectory(string serverName, string environment)
        {
            int needed = 0;
            // The buffer holds 1024 characters and the call is told 1024 bytes; with the ANSI
            // entry point one character is one byte, so the two sizes agree.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
            // Level 1 is the info level passed for the directory query; a zero return means the
            // call failed.
            if (GetPrinterDriverDirectory(serverName, environment, 1, sb, 1024, ref needed) == 0)  // error
            {
                // On failure the buffer is emptied so the caller receives an empty string rather
                // than whatever the call left in it.
                sb.Length = 0;
            }
            return sb.ToString();
        }
        #endregion driver directory

        #region DeleteDriver

        /// <summary>
        /// DeleteDriver
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="environment"></param>
        /// <param name="driverName"></param>
        /// <returns></returns>
        public static bool DeleteDriver(string serverName, string environment, string driverName)
        {
            // Passes all three strings through unchanged; a nonzero native result becomes true.
            return DeletePrinterDriver(serverName, environment, driverName) != 0;
        }
        #endregion DeleteDriver

        #region AddPrinter

        /// <summary>
        /// add specified printer.
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="printerInfo"></param>
        /// <returns></returns>
        public static Printer AddPrinter(string serverName, PrinterInfo printerInfo)
        {
            // Level 2 tells the spooler the struct is PRINTER_INFO_2, the layout held in
            // PrinterInfo; the returned value is the new printer's handle, or zero on failure.
            IntPtr hprinter = AddPrinter(serverName, 2, ref printerInfo.mPrinterInfo);
            if (hprinter == IntPtr.Zero)   // error
            {
                // Read straight after the failed call, since the import sets SetLastError and any
                // later native call could overwrite the code.
                int nErr = Marshal.GetLastWin32Error();
                PrinterErrors err = (PrinterErrors)nErr;
            }
        
            // Returned even when the handle is zero, so callers must check IsOpen on the result
            // and call Close when done to release the handle.
            return new Printer(hprinter);
        }

        #endregion AddPrinter

        #region AddDriver

        /// <summary>
        /// add new installable driver.
        /// </summary>
        /// <param name="driverInfo"></param>
        /// <returns></returns>
        public static bool AddDriver(DriverInfo driverInfo)
        {
            // A null server name targets the local machine; level 3 matches the DRIVER_INFO_3
            // struct inside DriverInfo, and a nonzero result becomes true.
            return AddPrinterDriver(null, 3, ref driverInfo.mDriverInfo_3) != 0;
        }

        #endregion AddDriver
		
		#endregion public methods
    }
}
