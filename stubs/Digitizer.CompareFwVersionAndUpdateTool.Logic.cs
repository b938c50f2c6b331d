// Stand-in for the CompareFwVersionAndUpdate tool's CFU helper: starts the external CFU update program
// with the cfg, offer and cfu paths and the set flags, and waits for it.
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Digitizer.CompareFwVersionAndUpdateTool.Logic
{
    public class CfuHelper
    {
        public string CfuExePath { get; set; }
        public string CfuCfgFilePath { get; set; }
        public string OfferFilePath { get; set; }
        public string CfuFilePath { get; set; }
        public bool CfuForceReset { get; set; }
        public bool CfuForceIgnoreVersion { get; set; }
        public int TimeOut { get; set; }

        /// <summary>The program's exit code; -1 when it can't be started or runs past TimeOut milliseconds.</summary>
        public int RunCfu()
        {
            var start = new ProcessStartInfo(CfuExePath) { ArgumentList = { CfuCfgFilePath, OfferFilePath, CfuFilePath } };
            if (CfuForceReset)
            {
                start.ArgumentList.Add("forceReset");
            }
            if (CfuForceIgnoreVersion)
            {
                start.ArgumentList.Add("forceIgnoreVersion");
            }

            try
            {
                using Process process = Process.Start(start);
                if (!process.WaitForExit(TimeOut))
                {
                    process.Kill(true);
                    Console.WriteLine($"CFU update ran past {TimeOut} ms and was ended");
                    return -1;
                }
                return process.ExitCode;
            }
            catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException)
            {
                Console.WriteLine($"Can't run CFU update {CfuExePath}: {ex.Message}");
                return -1;
            }
        }
    }
}
