// Stand-in for the ToolboxOne host's common classes: the option and tool base classes that a hosted
// tool derives from, the console log, and a telemetry client that sends nothing.
using System;
using CommandLineLocal;
using NCPTransport;

namespace ToolboxOne.Common
{
    public class FirmwareOptionBase
    {
        public virtual string SpecificHelp { get; set; }

        [Option("verbose", Required = false, DefaultValue = false, HelpText = "Print each device command")]
        public bool Verbose { get; set; }
    }

    public class Logger
    {
        public void Info(string message) => Console.WriteLine($"INFO: {message}");
        public void Error(string message) => Console.WriteLine($"ERROR: {message}");
        public void Fatal(string message) => Console.WriteLine($"FATAL: {message}");
    }

    /// <summary>Stand-in for the telemetry service: it sends nothing.</summary>
    public class TelemetryClient
    {
        public void TrackException(Exception exception) { }
    }

    public abstract class FirmwareToolBase
    {
        protected AccessNcpTransport _device;
        protected Logger _log = new Logger();
        protected TelemetryClient _telemetryClient = new TelemetryClient();

        public abstract string ToolDescription { get; }
        public abstract string Author();
        protected abstract void ConfigSpecificOptions(object option);
        protected abstract int Execute();

        /// <summary>What the host calls with the parsed options; the result is the tool's exit code.</summary>
        public int Run(object option)
        {
            ConfigSpecificOptions(option);
            return Execute();
        }

        protected bool ConnectDevice(string deviceId, int generalPort, int unsolicitedPort, bool verbose)
        {
            _device = new AccessNcpTransport(deviceId, generalPort, unsolicitedPort, verbose);
            if (!_device.Open())
            {
                _log.Error($"Can't open device {deviceId}");
                return false;
            }
            return true;
        }

        protected void DisconnectDevice()
        {
            _device.Close();
        }
    }
}
