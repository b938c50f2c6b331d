/*
 * Drives Program.Main end to end on a temporary folder that holds a Name=Value device file and a
 * shell script standing in for the update program. Each test then checks the result code, the
 * device file and the arguments the script recorded. Each test gets a fresh folder, deleted in
 * Dispose, so tests share no files.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CommandLineLocal;
using DigitizerTools.Common;
using G6Production.SetDeviceTypeFwAndUpdateThroughCfuTool;
using Xunit;

// Each test runs the start (Program.Main) on a device file and an update program of its own folder.
public class ToolTests : IDisposable
{
    /// <summary>
    /// Every line the tests read or write is present, and the write lines start empty, so any write
    /// shows up as hex bytes.
    /// </summary>
    const string FullDevice = "FwVersion=1.2.3.4.5.6\nProjectId=10\nSetCfuComponentId=\nSetCfuPlatformId=\nSetCfuEku=\nSetCfuUnlockEku=\n";
    readonly string _dir = Directory.CreateTempSubdirectory("cfu-tool-").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    string DevicePath => Path.Combine(_dir, "device.txt");
    /// <summary>
    /// Null when the script never ran; otherwise its arguments joined by single spaces.
    /// </summary>
    string UpdateArgs => File.Exists(Path.Combine(_dir, "ran")) ? File.ReadAllText(Path.Combine(_dir, "ran")).Trim() : null;

    static string[] CommandLine(string device, string update) => new[] { "--device", device, "--fwComponentId", "5",
        "--fwProjectId", "10", "--cfuExePath", update, "--cfuCfgFilePath", "c.cfg", "--offerFilePath", "o.bin", "--cfuFilePath", "u.bin" };

    // The update program records the arguments it was handed in the file ran.
    FirmwareErrorCodes Run(string device, params string[] args)
    {
        File.WriteAllText(DevicePath, device);
        string update = Path.Combine(_dir, "update.sh");
        File.WriteAllText(update, $"#!/bin/sh\necho \"$@\" > '{_dir}/ran'\n");
        File.SetUnixFileMode(update, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        // A bad command line makes Main return 1, which casts to GeneralError.
        return (FirmwareErrorCodes)Program.Main(CommandLine(DevicePath, update).Concat(args).ToArray());
    }

    string Line(string name) => File.ReadAllLines(DevicePath).Single(l => l.StartsWith(name + "=")).Substring(name.Length + 1);

    static string Ascii(string text) => BitConverter.ToString(Encoding.ASCII.GetBytes(text));

    [Fact]
    public void CommandLine_RefusesBadOnesAndFillsTheOptions()
    {
        string[] good = CommandLine("d.txt", "u.sh");
        // Dropping four items removes --device and --fwComponentId with their values.
        Assert.NotEqual(0, Program.Main(good.Skip(4).ToArray()));
        Assert.NotEqual(0, Program.Main(good.Append("--bogus").ToArray()));
        // "soon" fails the int conversion, so the parser rejects the command line.
        Assert.NotEqual(0, Program.Main(good.Concat(new[] { "--timeout", "soon" }).ToArray()));

        var options = new SetDeviceTypeFwAndUpdateThroughCfuToolOption();
        // fwVersion is split on ':' into 1, 2 and 3, and Timeout, which is not given, takes its
        // default of 120000.
        Assert.True(Parser.ParseArguments(good.Concat(new[] { "--fwVersion", "1:2:3", "--cfuForceReset" }).ToArray(), options));
        Assert.Equal(new[] { "1", "2", "3" }, options.CmpVerFW);
        Assert.Equal(new[] { "10" }, options.CmpFwProjectId);
        Assert.Equal((5u, 0u, 120000, "u.bin"), (options.ForceFwComponentId, options.ForceFwPlatformId, options.Timeout, options.CfuFilePath));
        Assert.True(options.CfuForceReset);
        Assert.False(options.CfuForceIgnoreVersion);
    }

    [Theory]
    [InlineData("--fwVersion", "1:2:3:4:5:7")]
    [InlineData("--fwProjectId", "11")]
    public void OlderOrOtherFirmware_WritesComponentIdThenUpdates(string option, string value)
    {
        // The device's 1.2.3.4.5.6 against 1:2:3:4:5:7 first differs in the sixth part, where 6 is
        // below 7. Project 11 differs from the device's 10. Either way component ID 5 is written
        // as four bytes, low byte first, and the two flags follow the three paths.
        Assert.Equal(FirmwareErrorCodes.Success, Run(FullDevice, option, value, "--cfuForceReset", "--cfuForceIgnoreVersion"));
        Assert.Equal("05-00-00-00", Line("SetCfuComponentId"));
        Assert.Equal("", Line("SetCfuPlatformId"));
        Assert.Equal("c.cfg o.bin u.bin forceReset forceIgnoreVersion", UpdateArgs);
    }

    [Theory]
    [InlineData("1:2:3")]
    [InlineData("1:2:3:4:5:6:9")]
    public void EqualOrGreaterFirmware_WritesNothing(string version)
    {
        // Against 1:2:3, the device's fourth part 4 beats a missing 0, so the device is greater.
        // 1:2:3:4:5:6:9 leaves nothing written only while at most six parts are compared, since a
        // seventh would set 0 against 9.
        Assert.Equal(FirmwareErrorCodes.Success, Run(FullDevice, "--fwVersion", version));
        Assert.Equal(FullDevice, File.ReadAllText(DevicePath));
        Assert.Null(UpdateArgs);
    }

    [Theory]
    [InlineData(7u, "07-00-00-00", true)]
    [InlineData(4000000000u, "00-28-6B-EE", false)]
    public void ForcedPlatform_WritesIdentityThenUpdates(uint platform, string platformBytes, bool ekusFit)
    {
        // 4000000000 is 0xEE6B2800, stored low byte first. With it the EKU texts grow to 33 and 34
        // characters, past the 32 of MaxEkuSize, and those lines stay empty; with 7 they take 24
        // and 25.
        Assert.Equal(FirmwareErrorCodes.Success, Run(FullDevice, "--forceFwPlatformId", platform.ToString(), "--fwVersion", "1:2:3:4:5:6"));
        Assert.Equal(platformBytes, Line("SetCfuPlatformId"));
        Assert.Equal(ekusFit ? Ascii("1.3.6.1.4.1.311.76.9.1.7") : "", Line("SetCfuEku"));
        Assert.Equal(ekusFit ? Ascii("1.3.6.1.4.1.311.76.9.14.7") : "", Line("SetCfuUnlockEku"));
        Assert.Equal("05-00-00-00", Line("SetCfuComponentId"));
        Assert.Equal("c.cfg o.bin u.bin", UpdateArgs);
    }

    [Theory]
    [InlineData(FullDevice, "11", "7", FirmwareErrorCodes.GeneralError)]
    [InlineData("FwVersion=1.2.3.4.5.6\nProjectId=10\nSetCfuComponentId=\nSetCfuEku=\nSetCfuUnlockEku=\n", "10", "7", FirmwareErrorCodes.UnexpectedGeneralResponse)]
    [InlineData("FwVersion=1.2.3.4.5.6\nProjectId=10\n", "11", "0", FirmwareErrorCodes.UnexpectedGeneralResponse)]
    public void NotEqualForcedPlatformOrRefusedWrite_GivesErrorWritesNothingMoreAndDoesNotUpdate(string device, string project, string platform, FirmwareErrorCodes error)
    {
        // The stub saves the file on every write, so an unchanged file means no write was taken. A
        // missing SetCfuPlatformId or SetCfuComponentId line makes the stub refuse that write.
        Assert.Equal(error, Run(device, "--forceFwPlatformId", platform, "--fwProjectId", project));
        Assert.Equal(device, File.ReadAllText(DevicePath));
        Assert.Null(UpdateArgs);
    }

    [Theory]
    [InlineData("ProjectId=10\nSetCfuComponentId=\n", "1:2:3")]
    [InlineData("FwVersion=\nProjectId=10\nSetCfuComponentId=\n", "1:2:3")]
    [InlineData(FullDevice, "1:x:3")]
    public void UnreadableOrBadVersions_GiveGeneralErrorWithoutUpdate(string device, string version)
    {
        // A missing FwVersion line throws in the stub's Read, an empty one fails ReadFromFw, and x
        // fails uint.Parse in the compare.
        Assert.Equal(FirmwareErrorCodes.GeneralError, Run(device, "--fwVersion", version));
        Assert.Null(UpdateArgs);
    }

    [Fact]
    public void MissingDevice_GivesCantOpenDevice()
    {
        // The later --device replaces the one CommandLine gives, and Open finds no such file.
        Assert.Equal(FirmwareErrorCodes.CantOpenDevice, Run(FullDevice, "--device", Path.Combine(_dir, "none.txt")));
    }

    [Theory]
    [InlineData("/bin/false")]
    [InlineData("/no/such/update")]
    [InlineData("/bin/sleep")]
    public void FailingMissingOrSlowUpdate_GivesCantRunCfu(string update)
    {
        // sleep takes the paths as durations and fails on them, so it's given one that runs past the timeout.
        string[] args = update == "/bin/sleep" ? new[] { "--cfuCfgFilePath", "10", "--offerFilePath", "0", "--cfuFilePath", "0", "--timeout", "300" } : new string[0];
        // Version 2 is above the device's 1, so the update runs after the component ID is written.
        // /bin/false exits 1, a missing program throws on start, and sleep runs 10 seconds, past
        // the 300 ms timeout; the last two give -1.
        Assert.Equal(FirmwareErrorCodes.CantRunCfu, Run(FullDevice, args.Concat(new[] { "--fwVersion", "2", "--cfuExePath", update }).ToArray()));
        Assert.Equal("05-00-00-00", Line("SetCfuComponentId"));
    }
}
