/*
 * Console entry point that looks for a /rasterizerPath=<path> argument and, when one with a value
 * is found, hands the path to SyveTiaRasterizer.Install; otherwise the program does nothing.
 */
using System;

namespace SyveTia.RasterizerHelper
{
    class RasterizerHelper
    {
        /// <summary>
        /// main entry point.
        /// The program accepts the following parameter
        /// /rasterizerPath=&lt;path to PPD file&gt;
        /// </summary>
        /// <param name="args"></param>
        [System.STAThread]
        static void Main(string[] args)
        {
            if(args.Length > 0)
            {
                string rastPath = ParseArgument(args, "rasterizerPath");

                // An empty result covers both a missing option and one given with nothing after
                // the equals sign.
                if(!string.IsNullOrEmpty(rastPath))
                {
                    InstallRasterizer(rastPath);
                }
            }
        }


        private static bool InstallRasterizer(string rastPath)
        {
            SyveTiaRasterizer rasterizer = new SyveTiaRasterizer();
            return rasterizer.Install(rastPath);
        }

        private static string ParseArgument(string[] args, string option)
        {
            string val = string.Empty;
            string prefix = string.Format("/{0}=", option);
            foreach(string arg in args)
            {
                // StartsWith compares case- and culture-sensitively, so "/RasterizerPath=" is not
                // recognised; the first matching argument ends the search.
                if (arg.StartsWith(prefix))
                {
                    // An argument equal to the prefix, such as "/rasterizerPath=", carries no
                    // value, so the search stops with an empty result.
                    if(prefix.Length >= arg.Length)
                    {
                        break;
                    }
                    // For "/rasterizerPath=C:\a.ppd" the prefix is 16 characters long, so the
                    // value returned is "C:\a.ppd".
                    val = arg.Substring(prefix.Length);
                    break;
                }
            }
            return val;
        }
    }
}
