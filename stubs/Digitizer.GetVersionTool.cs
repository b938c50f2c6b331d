// Stand-in for the GetVersion tool's logic: reads the firmware version and project ID from the device.
using System;
using NCPTransport;

namespace Digitizer.GetVersionTool
{
    public class GetFwVersionLogic : NcpProtocol
    {
        public enum VersionToRead
        {
            FwVersions,
        }

        public GetFwVersionLogic(ref AccessNcpTransport device, Byte entity) : base(ref device, entity)
        {
        }

        public string FwVersion { get; private set; }
        public string ProjectId { get; private set; }

        /// <summary>False when the device gives an empty version or project ID.</summary>
        public bool ReadFromFw(string deviceId, VersionToRead which)
        {
            FwVersion = _device.Read(MessageGroup.Version, "FwVersion");
            ProjectId = _device.Read(MessageGroup.Version, "ProjectId");
            return FwVersion.Length > 0 && ProjectId.Length > 0;
        }
    }
}
