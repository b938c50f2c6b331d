// Stand-in for the CompareVersion tool's options: what a caller sets before a compare.
using System;
using System.Collections.Generic;

namespace Digitizer.CompareVersionTool
{
    public class CompareVersionToolOption
    {
        public IList<string> CmpVerFW { get; set; }
        public IList<string> CmpFwProjectId { get; set; }
        public int FwversionDigits { get; set; }
        public string DeviceID { get; set; }
        public int generalPort { get; set; }
        public int unsolicitedPort { get; set; }
        public Byte DeviceIndex { get; set; }
    }
}
