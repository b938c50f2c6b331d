// Stand-in for the CompareVersion tool's logic: compares the version and project ID that were read from
// the device with the wanted ones.
using System.Linq;
using Digitizer.GetVersionTool;

namespace Digitizer.CompareVersionTool.Logic
{
    public enum EnCmpVerError
    {
        Equal,
        Greater,
        Lower,
        OtherProject,
    }

    public class CompareVersionHelper
    {
        readonly CompareVersionToolOption _option;

        public CompareVersionHelper(ref CompareVersionToolOption option)
        {
            _option = option;
        }

        /// <summary>
        /// The device's project against the wanted ones, then its version parts (split on '.') against
        /// CmpVerFW's as numbers over FwversionDigits parts, a missing part being 0. No CmpVerFW: Equal.
        /// A part that isn't a number throws FormatException.
        /// </summary>
        public int RunCompareVersions(GetFwVersionLogic logic)
        {
            uint project = uint.Parse(logic.ProjectId);
            if (!_option.CmpFwProjectId.Any(id => uint.Parse(id) == project))
            {
                return (int)EnCmpVerError.OtherProject;
            }
            if (_option.CmpVerFW == null || _option.CmpVerFW.Count == 0)
            {
                return (int)EnCmpVerError.Equal;
            }

            string[] device = logic.FwVersion.Split('.');
            for (int i = 0; i < _option.FwversionDigits; i++)
            {
                uint have = i < device.Length ? uint.Parse(device[i]) : 0u;
                uint want = i < _option.CmpVerFW.Count ? uint.Parse(_option.CmpVerFW[i]) : 0u;
                if (have != want)
                {
                    return (int)(have > want ? EnCmpVerError.Greater : EnCmpVerError.Lower);
                }
            }
            return (int)EnCmpVerError.Equal;
        }
    }
}
