/*
 * Sends NXP-group NCP messages that write CFU identity values into the device. The component ID
 * and the platform ID are sent as the byte form of a uint. The EKU and unlock EKU are sent as
 * ASCII strings. Each method builds its payload and hands it to the inherited Send with its own
 * message code and a timeout that defaults to 3000.
 */
using System;
using System.Text;
using DigitizerTools.Common;
using NCPTransport;
using ToolboxOne.Common;

namespace G6Production.SetDeviceTypeFwAndUpdateThroughCfuTool
{
    class SetDeviceTypeFwAndUpdateThroughCfuNxpProtocol : NcpProtocol
    {
        /// <summary>
        /// The transport is passed by ref to the base class, so the executor can create a new
        /// protocol object for each command on one connection.
        /// </summary>
        public SetDeviceTypeFwAndUpdateThroughCfuNxpProtocol(ref AccessNcpTransport device, Byte entity = 0) :
            base(ref device, entity)
        {
        }

        public void SetCfuComponentId(uint componentId, uint timeout = 3000u)
        {
            byte[] content = StructBytesConvertor.StructureToBytes(componentId);

            Send(MessageGroup.Nxp,
                ProductionModeCodes.SetCfuComponentId,
                content,
                timeout);
        }

        public void SetCfuPlatformId(uint platformId, uint timeout = 3000u)
        {
            byte[] content = StructBytesConvertor.StructureToBytes(platformId);

            Send(MessageGroup.Nxp,
                ProductionModeCodes.SetCfuPlatformId,
                content,
                timeout);
        }

        public void SetCfuEku(string eku, uint timeout = 3000u)
        {
            // A string is sent only if it is shorter than MaxEkuSize; at that length or longer the
            // method returns without sending anything or raising an error.
            if (eku.Length < MaxEkuSize)
            {
                // Encoding.ASCII turns any non-ASCII character into '?', and no terminator byte is
                // added after the text.
                Byte[] content = Encoding.ASCII.GetBytes(eku);

                Send(MessageGroup.Nxp,
                    ProductionModeCodes.SetCfuEku,
                    content,
                    timeout);
            }
        }

        public void SetCfuUnlockEku(string eku, uint timeout = 3000u)
        {
            // The length rule is the same as in SetCfuEku, so an overlong unlock EKU is also
            // dropped without any error.
            if (eku.Length < MaxEkuSize)
            {
                Byte[] content = Encoding.ASCII.GetBytes(eku);

                Send(MessageGroup.Nxp,
                    ProductionModeCodes.SetCfuUnlockEku,
                    content,
                    timeout);
            }
        }
    }
}
