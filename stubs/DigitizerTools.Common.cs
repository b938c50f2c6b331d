// Stand-in for the DigitizerTools.Common library: the tools' result codes and the struct-to-bytes convertor.
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DigitizerTools.Common
{
    public enum FirmwareErrorCodes
    {
        Success = 0,
        GeneralError = 1,
        CantOpenDevice = 2,
        UnexpectedGeneralResponse = 3,
        CantRunCfu = 4,
    }

    public static class StructBytesConvertor
    {
        /// <summary>The structure's bytes as they lie in memory (a uint: 4 bytes, low byte first here).</summary>
        public static byte[] StructureToBytes<T>(T structure) where T : struct
        {
            byte[] bytes = new byte[Unsafe.SizeOf<T>()];
            MemoryMarshal.Write(bytes, in structure);
            return bytes;
        }
    }
}
