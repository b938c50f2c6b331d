using System;
using CommandLineLocal;
using DigitizerTools.Common;
using NCPTransport;
using ToolboxOne.Common;
using Digitizer.GetVersionTool;
using Digitizer.CompareVersionTool;
using Digitizer.CompareVersionTool.Logic;
using Digitizer.CompareFwVersionAndUpdateTool.Logic;

namespace G6Production.SetDeviceTypeFwAndUpdateThroughCfuTool
{
    /// <summary>
    /// Connects to the device, reads and compares its firmware version, may rewrite the identity
    /// data in the firmware update storage, then disconnects and runs the external update program.
    /// The result is a FirmwareErrorCodes value as an int.
    /// </summary>
    public class SetDeviceTypeFwAndUpdateThroughCfuToolExecutor : FirmwareToolBase
    {
        SetDeviceTypeFwAndUpdateThroughCfuToolOption _options;
        const string DefaultEkuInitials = "1.3.6.1.4.1.311.76.9.1.";
        const string DefaultUnlockEkuInitials = "1.3.6.1.4.1.311.76.9.14.";

        public override string ToolDescription => "Run Set Device Type Fw And Update Through Cfu Tool Executor production tool";

        public override string Author()
        {
            return "Jane Doe";
        }

        protected override void ConfigSpecificOptions(object option)
        {
            _options = option as SetDeviceTypeFwAndUpdateThroughCfuToolOption;
        }

        /// <summary>
        /// The update step runs only after the device is disconnected, and only if every earlier
        /// step succeeded and one of the two branches asked for an update. Any exception before
        /// that turns into GeneralError and skips the update.
        /// </summary>
        protected override int Execute()
        {
            int result = (int)FirmwareErrorCodes.Success;
            // Stays false when the firmware is already Equal or Greater and no platform ID is
            // forced, so the tool then returns Success without updating.
            bool forcePlatformChange = false;

            if (!ConnectDevice(_options.DeviceID, _options.GeneralPort, _options.UnsolicitedPort, _options.Verbose))
            {
                return (int)FirmwareErrorCodes.CantOpenDevice;
            }

            try
            {
                GetFwVersionLogic logic = new GetFwVersionLogic(ref _device, _options.DeviceIndex);

                // Get FW versions
                result = GetVersion(logic);
                if (result == (int)FirmwareErrorCodes.Success)
                {
                    // Compare versions
                    int cmpVerRes = CheckFwVersion(logic);
                    // A forced platform ID is applied only when the compare result is Equal. Any
                    // other result logs an error and gives GeneralError, without updating.
                    if (_options.ForceFwPlatformId != 0u)
                    {
                        // Platform ID set by user, need to refresh platform ID in FW

                        // Project ID should be the same when project ID updated.
                        if (cmpVerRes == (int)EnCmpVerError.Equal)
                        {
                            // set flag to make firmware update
                            result = ForceNewPlatform(_options.ForceFwPlatformId);
                            if (result == (int)FirmwareErrorCodes.Success)
                            {
                                forcePlatformChange = true;
                            }
                        }
                        else
                        {
                            _log.Error("Can't force new Platform ID, Project ID value is incorrect!");
                            result = (int)FirmwareErrorCodes.GeneralError;
                        }
                    }
                    else if ((cmpVerRes != (int)EnCmpVerError.Equal) && (cmpVerRes != (int)EnCmpVerError.Greater))
                    {
                        // Platform ID is '0' thus only set CFU Component ID
                        result = SetCfuComponentId();

                        // set flag to make firmware update
                        forcePlatformChange = true;
                    }
                }
            }
            catch (Exception ex)
            {
                result = (int)FirmwareErrorCodes.GeneralError;
                _log.Fatal($"Exception thrown: {ex.ToString()}");
                _telemetryClient.TrackException(ex);
            }

            // Runs on both the success and the exception path. The external update program is
            // started only after this call.
            DisconnectDevice();

            // In case the run is successful then make FW update
            if (result == (int)FirmwareErrorCodes.Success && forcePlatformChange)
            {
                // The CantRunCfu or Success code from the update replaces the Success set earlier.
                result = (int)UpdateFwThroughCfu();
            }

            return result;
        }

        #region Commands

        /// <summary>
        /// Reads only the firmware versions. A thrown exception and a false return both map to
        /// GeneralError.
        /// </summary>
        int GetVersion(GetFwVersionLogic logic)
        {
            bool verReadStatus = true;
            try
            {
                // For set device component ID through CFU, need only FW versions
                verReadStatus = logic.ReadFromFw(_options.DeviceID, GetFwVersionLogic.VersionToRead.FwVersions);
            }
            catch (Exception ex)
            {
                _log.Fatal($"Exception thrown: {ex.ToString()}");
                _telemetryClient.TrackException(ex);
                return (int)FirmwareErrorCodes.GeneralError;
            }

            if (!verReadStatus)
            {
                _log.Error("Failed to get device versions");
                return (int)FirmwareErrorCodes.GeneralError;
            }

            return (int)FirmwareErrorCodes.Success;
        }

        /// <summary>
        /// Builds a fresh compare option set from this tool's options, with the version compared
        /// over 6 digits. The returned int is compared with EnCmpVerError values, not
        /// FirmwareErrorCodes.
        /// </summary>
        int CheckFwVersion(GetFwVersionLogic logic)
        {
            CompareVersionToolOption cmpVersionOption = new CompareVersionToolOption();
            cmpVersionOption.CmpVerFW = _options.CmpVerFW;
            cmpVersionOption.CmpFwProjectId = _options.CmpFwProjectId;
            cmpVersionOption.FwversionDigits = 6;
            cmpVersionOption.DeviceID = _options.DeviceID;
            cmpVersionOption.generalPort = _options.GeneralPort;
            cmpVersionOption.unsolicitedPort = _options.UnsolicitedPort;
            cmpVersionOption.DeviceIndex = _options.DeviceIndex;

            CompareVersionHelper compVersionHelper = new CompareVersionHelper(ref cmpVersionOption);
            return compVersionHelper.RunCompareVersions(logic);
        }

        /// <summary>
        /// Only CommandFailedException is turned into a return code. Any other exception reaches
        /// the catch in Execute.
        /// </summary>
        int SetCfuComponentId()
        {
            SetDeviceTypeFwAndUpdateThroughCfuNxpProtocol protocol = new SetDeviceTypeFwAndUpdateThroughCfuNxpProtocol(ref _device, _options.DeviceIndex);

            _log.Info($"Setting Cfu Component ID to: {_options.ForceFwComponentId}");

            try
            {
                protocol.SetCfuComponentId(_options.ForceFwComponentId, (uint)_options.Timeout);
            }
            catch (CommandFailedException)
            {
                _log.Error("Failed to get response from FW");
                return (int)FirmwareErrorCodes.UnexpectedGeneralResponse;
            }
            _log.Info("Success");

            return (int)FirmwareErrorCodes.Success;
        }

        /// <summary>
        ///     Change the platform Id in FW CFU internal storage. All 3 platform ID should change to a target
        ///     platform ID in FW CFU internal storage.
        ///     This platform ID mayn't be validated and is set only in FW CFU internal storage and not to any FW module.
        /// </summary>
        /// <param name="platformId">target platform ID.</param>
        /// <returns>SUCCESS - the platform ID was changed in FW CFU internal storage / FAILURE</returns>
        int SetCfuPlatformId(uint platformId)
        {
            SetDeviceTypeFwAndUpdateThroughCfuNxpProtocol protocol = new SetDeviceTypeFwAndUpdateThroughCfuNxpProtocol(ref _device, _options.DeviceIndex);

            _log.Info($"Setting CFU Platform ID to: {platformId}");

            try
            {
                protocol.SetCfuPlatformId(platformId, (uint)_options.Timeout);
            }
            catch (CommandFailedException)
            {
                _log.Error("Failed to set CFU Platform ID");
                return (int)FirmwareErrorCodes.UnexpectedGeneralResponse;
            }

            return (int)FirmwareErrorCodes.Success;
        }

        /// <summary>
        ///     Change the EKU in FW CFU internal storage.
        ///     This EKU may not be validated and is set only in FW CFU internal storage and not to any FW module.
        /// </summary>
        /// <param name="platformId">target platform ID.</param>
        /// <returns>SUCCESS - the EKU was changed in FW CFU internal storage / FAILURE</returns>
        int SetCfuEku(uint platformId)
        {
            // The platform ID is appended in decimal, so 5 gives DefaultEkuInitials followed by
            // "5". A longer ID can push the string past MaxEkuSize, and then the protocol sends
            // nothing.
            string eku = DefaultEkuInitials + platformId;
            SetDeviceTypeFwAndUpdateThroughCfuNxpProtocol protocol = new SetDeviceTypeFwAndUpdateThroughCfuNxpProtocol(ref _device, _options.DeviceIndex);

            _log.Info($"Setting CFU EKU to: {eku}");

            try
            {
                protocol.SetCfuEku(eku, (uint)_options.Timeout);
            }
            catch (CommandFailedException)
            {
                _log.Error("Failed to set CFU EKU");
                return (int)FirmwareErrorCodes.UnexpectedGeneralResponse;
            }

            return (int)FirmwareErrorCodes.Success;
        }

        /// <summary>
        ///     Change the Unlock EKU in FW CFU internal storage.
        ///     This EKU may not be validated and is set only in FW CFU internal storage and not to any FW module.
        /// </summary>
        /// <param name="platformId">target platform ID.</param>
        /// <returns>SUCCESS - the Unlock EKU was changed in FW CFU internal storage / FAILURE</returns>
        int SetCfuUnlockEku(uint platformId)
        {
            // Same decimal suffix as SetCfuEku, using the unlock prefix instead.
            string eku = DefaultUnlockEkuInitials + platformId;
            SetDeviceTypeFwAndUpdateThroughCfuNxpProtocol protocol = new SetDeviceTypeFwAndUpdateThroughCfuNxpProtocol(ref _device, _options.DeviceIndex);

            _log.Info($"Setting CFU Unlock EKU to: {eku}");

            try
            {
                protocol.SetCfuUnlockEku(eku, (uint)_options.Timeout);
            }
            catch (CommandFailedException)
            {
                _log.Error("Failed to set CFU Unlock EKU");
                return (int)FirmwareErrorCodes.UnexpectedGeneralResponse;
            }

            return (int)FirmwareErrorCodes.Success;
        }

        /// <summary>
        ///     Force FW CFU to create a new platform with a new platform ID, EKU and unlock EKU.
        /// </summary>
        /// <param name="platformId">target platform ID.</param>
        /// <returns>SUCCESS - the platform was created / FAILURE</returns>
        int ForceNewPlatform(uint platformId)
        {
            _log.Info("Forcing Platform ID change...");

            int result = SetCfuPlatformId(platformId);
            if (result == (int)FirmwareErrorCodes.Success)
            {
                result = SetCfuEku(platformId);
            }

            if (result == (int)FirmwareErrorCodes.Success)
            {
                result = SetCfuUnlockEku(platformId);
            }

            if (result == (int)FirmwareErrorCodes.Success)
            {
                result = SetCfuComponentId();
            }

            if (result != (int)FirmwareErrorCodes.Success)
            {
                _log.Error("Forcing new Platform ID change failed!");
            }


            return result;
        }

        /// <summary>
        /// Maps any non-zero exit result of the external program to CantRunCfu. The same Timeout
        /// option used for device commands is passed on here.
        /// </summary>
        FirmwareErrorCodes UpdateFwThroughCfu()
        {
            // Setup CFU
            CfuHelper cfuHelper = new CfuHelper();
            cfuHelper.CfuExePath = _options.CfuExePath;
            cfuHelper.CfuCfgFilePath = _options.CfuCfgFilePath;
            cfuHelper.OfferFilePath = _options.OfferFilePath;
            cfuHelper.CfuFilePath = _options.CfuFilePath;
            cfuHelper.CfuForceReset = _options.CfuForceReset;
            cfuHelper.CfuForceIgnoreVersion = _options.CfuForceIgnoreVersion;
            cfuHelper.TimeOut = _options.Timeout;

            // Runs only after the device connection is closed in Execute.
            if (cfuHelper.RunCfu() != 0)
            {
                return FirmwareErrorCodes.CantRunCfu;
            }

            return FirmwareErrorCodes.Success;
        }

        #endregion
    }
}
