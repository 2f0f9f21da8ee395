/*
 * Runs one helper as a child process and turns its output into a JSON object. It splits the map
 * entry's command into a program and arguments, starts the program in the helper's directory, and
 * writes the message to its standard input. It then gathers standard output and standard error.
 * Error lines and any "log" field become user warnings. Empty or unparsable output yields an empty
 * JObject.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;
using SyveTia.Common.Logging;
using SyveTia.Common.Util;

namespace SyveTia.Publish.Adapters.Helper
{
    class Runner
    {
        public static JObject ExecuteHelper(HelperMapInfo scriptMapInfo, string message)
        {
            // The first space-separated token is the program, resolved against the helper
            // directory, and the rest are rejoined with single spaces. For example, "run.cmd -x
            // in" gives the file Directory\run.cmd and the arguments "-x in".
            string[] lParameters = scriptMapInfo.Cmd.Split(' ');
            string lHelper = lParameters[0];
            Process lProcess = new Process();
            lProcess.StartInfo.FileName = Path.Combine(scriptMapInfo.Directory, lHelper);
            if (lParameters.Length > 1)
            {
                string[] lArgs = new string[lParameters.Length - 1];
                for (int i = 1; i < lParameters.Length; ++i)
                    lArgs[i - 1] = lParameters[i];
                lProcess.StartInfo.Arguments = string.Join(" ", lArgs);
            }
            lProcess.StartInfo.WorkingDirectory = scriptMapInfo.Directory;

            Common.Xsl.Extension.Exec.SetProcessStartInfo(lProcess.StartInfo);

            lProcess.Start();
            lProcess.StandardInput.Write(message);
            // Closing standard input tells the helper the message is complete, so it can finish
            // reading and start writing its answer.
            lProcess.StandardInput.Close();
            // Standard error is drained beside standard output, so that neither pipe fills and stalls the helper
            System.Threading.Tasks.Task<string> lErrors = lProcess.StandardError.ReadToEndAsync();
            List<string> lLines = new List<string>();
            string lLine;
            while ((lLine = lProcess.StandardOutput.ReadLine()) != null)
            {
                lLines.Add(lLine);
            }

            StringReader lErrorReader = new StringReader(lErrors.Result);
            while (lErrorReader.Peek() > -1)
            {
                Log.User.Warn(lErrorReader.ReadLine());
            }

            lProcess.WaitForExit();
            lProcess.Dispose();

            // Lines are joined with no separator, so the JSON may span several lines, but the line
            // breaks themselves are lost.
            string lAllRead = String.Join(String.Empty, lLines.ToArray());

            JObject lResult = new JObject();
            if (lAllRead.Length > 0)
            {
                try
                {
                    lResult = JObject.Parse(lAllRead);
                    if (lResult["log"] != null)
                    {
                        Log.User.Warn((String)lResult["log"]);
                    }
                }
                catch (Exception e)
                {
                    while (e != null)
                    {
                        // The whole inner-exception chain is logged, and the empty JObject made
                        // earlier is returned in place of the result.
                        Log.User.Warn(e.Message);
                        e = e.InnerException;
                    }
                }
            }
            return lResult;
        }
    }
}
