// Stand-in for the NCP transport and the digitizer device behind it. The device is a text file of
// Name=Value lines, named by --device (device.txt in the working folder when none is given). A read
// returns its line's value; a write stores its content as hex bytes (05-00-00-00) and saves the file at
// once; a command without a line is refused, as firmware refuses a command it lacks. The entity index,
// the remote ports and the timeouts are taken and not used.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NCPTransport
{
    public enum MessageGroup
    {
        Version,
        Nxp,
    }

    public enum ProductionModeCodes
    {
        SetCfuComponentId,
        SetCfuPlatformId,
        SetCfuEku,
        SetCfuUnlockEku,
    }

    public class CommandFailedException : Exception
    {
        public CommandFailedException(string message) : base(message) { }
    }

    public class AccessNcpTransport
    {
        readonly string _path;
        readonly bool _verbose;
        List<string> _lines;

        public AccessNcpTransport(string deviceId, int generalPort, int unsolicitedPort, bool verbose)
        {
            _path = deviceId ?? "device.txt";
            _verbose = verbose;
        }

        public bool Open()
        {
            if (!File.Exists(_path))
            {
                return false;
            }
            _lines = File.ReadAllLines(_path).ToList();
            return true;
        }

        public void Close()
        {
            _lines = null;
        }

        public string Read(MessageGroup group, string name)
        {
            string value = _lines[Find(name)].Substring(name.Length + 1);
            Trace(group, name, value);
            return value;
        }

        public void Write(MessageGroup group, string name, byte[] content)
        {
            string value = BitConverter.ToString(content);
            Trace(group, name, value);
            _lines[Find(name)] = $"{name}={value}";
            File.WriteAllLines(_path, _lines);
        }

        int Find(string name)
        {
            int index = _lines.FindIndex(line => line.StartsWith(name + "="));
            if (index < 0)
            {
                throw new CommandFailedException($"The device refused {name}");
            }
            return index;
        }

        void Trace(MessageGroup group, string name, string value)
        {
            if (_verbose)
            {
                Console.WriteLine($"NCP {group}.{name}: {value}");
            }
        }
    }

    public class NcpProtocol
    {
        protected const int MaxEkuSize = 32;
        protected AccessNcpTransport _device;

        public NcpProtocol(ref AccessNcpTransport device, Byte entity = 0)
        {
            _device = device;
        }

        public void Send(MessageGroup group, ProductionModeCodes code, byte[] content, uint timeout)
        {
            _device.Write(group, code.ToString(), content);
        }
    }
}
