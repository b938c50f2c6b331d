// The host's part and nothing more: parses the command line into the tool's options, runs the tool and
// exits with its FirmwareErrorCodes result; prints the usage and exits non-zero on a bad command line.
using System;
using CommandLineLocal;
using G6Production.SetDeviceTypeFwAndUpdateThroughCfuTool;

public static class Program
{
    public static int Main(string[] args)
    {
        var options = new SetDeviceTypeFwAndUpdateThroughCfuToolOption();
        var tool = new SetDeviceTypeFwAndUpdateThroughCfuToolExecutor();
        if (!Parser.ParseArguments(args, options))
        {
            Console.WriteLine($"{tool.ToolDescription}, by {tool.Author()}");
            Console.WriteLine(options.SpecificHelp);
            Console.Write(Parser.Usage(options));
            return 1;
        }
        return tool.Run(options);
    }
}
