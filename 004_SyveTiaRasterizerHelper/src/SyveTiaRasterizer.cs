using System;
using System.IO;
using System.Diagnostics;

namespace SyveTia.RasterizerHelper
{
    /// <summary>
    /// These are Win32 error codes, as read through Marshal.GetLastWin32Error after AddPrinter
    /// fails.
    /// </summary>
    internal enum PrinterErrors
    {
        PrinterDriverAlreadyExists = 1795,
        UknownPort = 1796,
        UknownPrintDriver = 1797,
        UknownPrintProcessor = 1798,
        InvalidSeparatorFile = 1799,
        InvalidPriority = 1800,
        InvalidPrinterName = 1801,
        PrinterAlreadyExists = 1802,
        InvalidPrinterCommand = 1803,
        InvalidDataType = 1804,
        InvalidEnvironment = 1805
    }

    public class SyveTiaRasterizer
    {
        /// <summary>
        /// Class to manage SyveTia rasterizer
        /// </summary>
        public SyveTiaRasterizer()
        {
        }

        #region private variables

        private string mPPDFile = null;
        private string mNTFFile = null;
        private string mPS5DllFile = null;
        private string mPS5UIFile = null;
        private string mPSHlpFile = null;
        private string mSrcPPDFile = null;
        #endregion

        #region private constants
        /// <summary>
        /// The same string names both the driver and the printer. IsInstalled, DeleteDriver and
        /// AddPrinter all depend on it.
        /// </summary>
        private const string RasterizerName = "SyveTia Rasterizer"; // Printer Name/ Driver name same as

        /// <summary>
        /// The PPD is always copied under this fixed name, so an earlier copy is overwritten.
        /// </summary>
        private const string WWPPD = "SYVETIA.PPD"; 
        private const string NTF = "PSCRIPT.NTF";
        private const string PS5DLL = "PSCRIPT5.DLL";
        private const string PS5UI = "PS5UI.DLL";
        private const string PSHLP = "PSCRIPT.HLP";
        #endregion

        #region public properties
        /// <summary>
        /// Returns true if rasterizer is installed
        /// </summary>
        public static bool IsInstalled
        {
            get 
            {
                return Printer.IsPrinterInstalled(SyveTiaRasterizer.RasterizerName);
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Method to install the rasterizer
        /// </summary>
        /// <param name="srcPPDFilePath">path to printer definition file</param>
        /// <returns>success or failure</returns>
        public bool Install(string srcPPDFilePath)
        {
            bool bRet = false;
            mSrcPPDFile = srcPPDFilePath;

            // The file is checked before rundll32 runs, so nothing is installed for a missing PPD.
            if(!File.Exists(srcPPDFilePath))
            {
                return false;
            }

            // This runs before CopyFiles, which reads the PostScript files from the "3" subfolder
            // of the driver directory that this driver installation writes into.
            this.CallRunDll();

            if(CopyFiles())
            {
                bRet = CreateRasterizer();
            }
            else bRet = false; // can't copy file


            return bRet;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Create and install the rasterizer
        /// </summary>
        /// <returns></returns>
        private bool CreateRasterizer()
        {
            bool bret = false;
            // Any existing driver of this name is removed first, so AddPrinterDriver registers the
            // freshly copied files. The result is ignored, since the driver may not exist yet.
            Printer.DeleteDriver(null, null, RasterizerName);
            
            DriverInfo driverInfo = new DriverInfo();
            driverInfo.Version = 3;
            driverInfo.Name = RasterizerName;
            // A null environment selects the current one.
            driverInfo.Environment = null;
            driverInfo.DriverPath = mPS5DllFile;
            driverInfo.DataFile = mPPDFile;
            driverInfo.ConfigFile = mPS5UIFile;
            driverInfo.HelpFile = mPSHlpFile;
            // e.g. "...\PSCRIPT.NTF\0\0\0" plus the marshaller's terminator ends the list with the
            // empty entry it needs.
            driverInfo.DependentFiles = mNTFFile + "\0\0\0";
            driverInfo.MonitorName = null;
            driverInfo.DefaultDataType = "RAW";

            if(Printer.AddDriver(driverInfo))
            {
                // Add printers
                PrinterInfo pi = new PrinterInfo();
                pi.PrinterName = RasterizerName;
                // This port must exist on the machine. Otherwise AddPrinter fails with UknownPort
                // (1796).
                pi.PortName = "LPT1:";
                pi.DriverName = RasterizerName;
                pi.PrintProcessor = "WinPrint";

                Printer printer = Printer.AddPrinter(string.Empty, pi);

                // IsOpen is false when AddPrinter failed, for example when a printer with this
                // name already exists.
                if(printer.IsOpen)
                {
                    printer.Close();
                    bret = true;
                }
                else bret = false;
            }

            return bret;
        }

        /// <summary>
        /// Copies customized printer definition into the printer driver directory.
        /// </summary>
        /// <returns></returns>
        private bool CopyFiles()
        {
            bool bret = false;
            string driverDir = Printer.GetDriverDirectory(null, null);
            string srcDir = System.IO.Path.Combine(driverDir, @"3");

            // Both directories must exist. Otherwise nothing is copied and false is returned.
            if(Directory.Exists(srcDir))
            {
                if(Directory.Exists(driverDir))
                {
                    try
                    {
                        // A missing source file marks failure, but the remaining files are still
                        // copied. A partial set can therefore be left in driverDir.
                        bool bsuccess = true;

                        // Copy PPD to printer driver dest dir
                        mPPDFile = System.IO.Path.Combine(driverDir, WWPPD );
                        if (File.Exists(mSrcPPDFile))
                        {
                            // Overwrite is true, so files from an earlier install are replaced.
                            File.Copy(mSrcPPDFile, mPPDFile, true);
                        }
                        else
                        {
                            bsuccess = false;
                        }

                        string src = System.IO.Path.Combine(srcDir, NTF);
                        mNTFFile = System.IO.Path.Combine(driverDir, NTF);

                        if(File.Exists(src))
                        {
                            File.Copy(src, mNTFFile, true);
                        }
                        else
                        {
                            bsuccess = false;
                        }

                        src = System.IO.Path.Combine(srcDir, PS5DLL);
                        mPS5DllFile = System.IO.Path.Combine(driverDir, PS5DLL);

                        if(File.Exists(src))
                        {
                            File.Copy(src, mPS5DllFile, true);
                        }
                        else
                        {
                            bsuccess = false;
                        }

                        src = System.IO.Path.Combine(srcDir, PS5UI);
                        mPS5UIFile = System.IO.Path.Combine(driverDir, PS5UI);

                        if(File.Exists(src))
                        {
                            File.Copy(src, mPS5UIFile, true);
                        }
                        else
                        {
                            bsuccess = false;
                        }

                        src = System.IO.Path.Combine(srcDir, PSHLP);
                        mPSHlpFile = System.IO.Path.Combine(driverDir, PSHLP);

                        if(File.Exists(src))
                        {
                            File.Copy(src, mPSHlpFile, true);
                        }
                        else
                        {
                            bsuccess = false;
                        }

                        bret = bsuccess;
                    }
                    catch ( System.Exception e )
                    {
                        // The whole inner-exception chain is logged, and bret stays false.
                        for ( ; e != null; e = e.InnerException )
                        {
                            Console.Error.WriteLine(e.Message);
                        }
                    }
                }
            }

            return bret;
        }

        /// <summary>
        /// Runs rundll32.exe printui.dll,PrintUIEntry /ia /m "&lt;printer model&gt;" ... to let Windows
        /// stage a PostScript driver matching the operating system version.
        /// </summary>
        private void CallRunDll()
        {
            ProcessStartInfo par = new ProcessStartInfo();
            par.FileName = "rundll32.exe";
            OperatingSystem OSInfo = Environment.OSVersion;
            // Windows reports Major.Minor as 5.x before Vista, 6.0 for Vista, 6.1 for Windows 7
            // and 6.2 or higher after that. Without an application manifest, later Windows
            // versions report 6.2 to this process.
            if ( OSInfo.Version.Major < 6 )
            {
                // Windows2000, Win2003, WinXP
                par.Arguments = @"printui.dll,PrintUIEntry /ia /q /m ""Oce 6410"" /h ""Intel"" /v ""Windows 2000""";
            }
            else if ( OSInfo.Version.Major == 6 )
            {
                // Vista or Windows7
                if ( OSInfo.Version.Minor == 0 )
                {
                    // Windows Vista:
                    par.Arguments = @"printui.dll,PrintUIEntry /ia /m ""Xerox Phaser 1235 PS"" /u";
                }
                else if ( OSInfo.Version.Minor == 1 )
                {
                    // Windows 7:
                    par.Arguments = @"printui.dll,PrintUIEntry /ia /m ""Xerox Phaser 6120 PS"" /u";
                }
                else if ( OSInfo.Version.Minor >= 2 )
                {
                    // Windows 8 and later:
                    par.Arguments = @"printui.dll,PrintUIEntry /ia /m ""Microsoft PS Class Driver"" /u";
                }
            }
            else
            {
                // Future OS's...
                par.Arguments = @"printui.dll,PrintUIEntry /ia /m ""Microsoft PS Class Driver"" /u";
            }
            // This blocks until rundll32 exits. The exit code is not read, so a failed install
            // only shows up as missing source files in CopyFiles.
            using (Process process = Process.Start(par))
            {
                process.WaitForExit();
            }
        }
        #endregion
    }
}
