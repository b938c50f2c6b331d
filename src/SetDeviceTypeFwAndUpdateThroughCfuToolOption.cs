/*
 * Defines the command-line options for the tool. These cover the CFU component ID and an optional
 * forced platform ID, the firmware version and project ID to compare against, the files and flags
 * passed to the CFU run, the timeout, and how to reach the device. The executor reads these values
 * once it has been configured.
 */
using System;
using System.Collections.Generic;
using CommandLineLocal;
using DigitizerTools.Common;
using ToolboxOne.Common;

namespace G6Production.SetDeviceTypeFwAndUpdateThroughCfuTool
{
    public class SetDeviceTypeFwAndUpdateThroughCfuToolOption : FirmwareOptionBase
    {
        String _SpecificHelp = "Specific Usage Example: ToolboxOne G6Production -t SetDeviceTypeFwAndUpdateThroughCfu [--fwComponentId] [value] [--forceFwPlatformId] [value] [--fwProjectId] [value] [--cfuExePath] [path_to_exe] [--cfuCfgFilePath] [path] [--offerFilePath] [path] [--cfuFilePath] [path] [--cfuForceReset] [--cfuForceIgnoreVersion] [--verbose]";

        public override string SpecificHelp
        {
            get { return _SpecificHelp; }
            // Any value assigned here is ignored: the base property gets the fixed usage text, and
            // the getter keeps returning that text.
            set { base.SpecificHelp = _SpecificHelp; }
        }

        /// <summary>
        /// The executor writes this value to the device in both update paths, so it has to match
        /// the new CFU offer.
        /// </summary>
        [Option("fwComponentId", Required = true, HelpText = "Specify the new component Id, matching the new CFU offer")]
        public UInt32 ForceFwComponentId { get; set; }

        /// <summary>
        /// With the default 0, no platform is forced. A non-zero value makes the executor write the
        /// platform ID, the EKU and the unlock EKU, with the number appended to each EKU prefix
        /// (for example, 5 gives the prefix followed by "5"). This only happens when the version
        /// compare returns Equal.
        /// </summary>
        [Option("forceFwPlatformId", Required = false, DefaultValue = 0u, HelpText = "Specify the new Platform ID, matching the new CFU offer")]
        public UInt32 ForceFwPlatformId { get; set; }

        /// <summary>
        /// The text is split on ':' and passed unchanged to the compare helper, which compares 6
        /// firmware version digits.
        /// </summary>
        [OptionList("fwVersion", Separator = ':', HelpText = "Specify the version# to compare")]
        public IList<string> CmpVerFW { get; set; }

        [OptionList("fwProjectId", Required = true, Separator = ':', HelpText = "Specify the FW project ID to compare")]
        public IList<string> CmpFwProjectId { get; set; }

        /// <summary>
        /// This path, the file paths below and the two force flags are copied into CfuHelper, which
        /// runs only after the device is disconnected.
        /// </summary>
        [Option("cfuExePath", Required = true, DefaultValue = "", HelpText = "CFU exe path. including exe file name and extension")]
        public string CfuExePath { get; set; }

        [Option("cfuCfgFilePath", Required = true, DefaultValue = "", HelpText = "Path to cfg file")]
        public string CfuCfgFilePath { get; set; }

        [Option("OfferFilePath", Required = true, DefaultValue = "", HelpText = "Path to offer file")]
        public string OfferFilePath { get; set; }

        [Option("CfuFilePath", Required = true, DefaultValue = "", HelpText = "Path to cfu file")]
        public string CfuFilePath { get; set; }

        [Option("cfuForceReset", Required = false, DefaultValue = false, HelpText = "Force Reset flag")]
        public bool CfuForceReset { get; set; }

        [Option("cfuForceIgnoreVersion", Required = false, DefaultValue = false, HelpText = "Force Ignore Version flag")]
        public bool CfuForceIgnoreVersion { get; set; }

        /// <summary>
        /// The executor casts this to uint for each protocol command and also uses it as the CFU
        /// helper's TimeOut, so it replaces the protocol default of 3000.
        /// </summary>
        [Option('m', "timeout", DefaultValue = 120000, Required = false, HelpText = "Timeout to wait for FW response after test start")]
        public Int32 Timeout { get; set; }

        // COMMON CMDs
        [Option('s', "sid", DefaultValue = (byte)0, HelpText = "Device entity index")]
        public Byte DeviceIndex { get; set; }

        /// <summary>
        /// A null value is passed as-is to ConnectDevice and to the firmware version read.
        /// </summary>
        [Option("device", Required = false, DefaultValue = null, HelpText = "For local execution: Device HID ID if exists more than one device. For remote execution: IP of remote machine in format x.x.x.x")]
        public string DeviceID { get; set; }

        /// <summary>
        /// Both ports are passed to ConnectDevice and to the compare helper.
        /// </summary>
        [Option("generalPort", Required = false, DefaultValue = 8000, HelpText = "General port for remote execution")]
        public int GeneralPort { get; set; }

        [Option("unsolicitedPort", Required = false, DefaultValue = 8001, HelpText = "Unsolicited port for remote execution")]
        public int UnsolicitedPort { get; set; }
    }
}
