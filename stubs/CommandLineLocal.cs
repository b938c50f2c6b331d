// Stand-in for the CommandLineLocal library that the host parses the command line with: the Option and
// OptionList attributes, and a small parser that fills an options object from args and lists its help.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CommandLineLocal
{
    public abstract class BaseOptionAttribute : Attribute
    {
        public char ShortName { get; protected set; }
        public string LongName { get; protected set; }
        public bool Required { get; set; }
        public string HelpText { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OptionAttribute : BaseOptionAttribute
    {
        public OptionAttribute(string longName) { LongName = longName; }
        public OptionAttribute(char shortName, string longName) : this(longName) { ShortName = shortName; }
        public object DefaultValue { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OptionListAttribute : BaseOptionAttribute
    {
        public OptionListAttribute(string longName) { LongName = longName; }
        public char Separator { get; set; }
    }

    public static class Parser
    {
        static IEnumerable<(PropertyInfo Property, BaseOptionAttribute Option)> Options(object options) =>
            options.GetType().GetProperties()
                .Select(p => (p, p.GetCustomAttribute<BaseOptionAttribute>()))
                .Where(o => o.Item2 != null);

        /// <summary>Fills options from args; false, with the reason on stderr, when args don't fit.</summary>
        public static bool ParseArguments(string[] args, object options)
        {
            var all = Options(options).ToList();
            foreach (var (property, option) in all)
            {
                if (option is OptionAttribute { DefaultValue: not null } withDefault)
                {
                    property.SetValue(options, Convert.ChangeType(withDefault.DefaultValue, property.PropertyType));
                }
            }

            var given = new HashSet<BaseOptionAttribute>();
            for (int i = 0; i < args.Length; i++)
            {
                var (property, option) = all.FirstOrDefault(o =>
                    (args[i].StartsWith("--") && string.Equals(args[i].Substring(2), o.Option.LongName, StringComparison.OrdinalIgnoreCase))
                    || (args[i].Length == 2 && args[i][0] == '-' && args[i][1] == o.Option.ShortName));
                if (option == null)
                {
                    return Fail($"unknown option {args[i]}");
                }
                given.Add(option);
                if (property.PropertyType == typeof(bool))
                {
                    property.SetValue(options, true);
                    continue;
                }
                if (++i == args.Length)
                {
                    return Fail($"no value for {args[i - 1]}");
                }
                try
                {
                    property.SetValue(options, option is OptionListAttribute list
                        ? args[i].Split(list.Separator).ToList()
                        : Convert.ChangeType(args[i], property.PropertyType, CultureInfo.InvariantCulture));
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException)
                {
                    return Fail($"{args[i - 1]} takes a {property.PropertyType.Name}, not {args[i]}");
                }
            }

            var missing = all.FirstOrDefault(o => o.Option.Required && !given.Contains(o.Option)).Option;
            return missing == null || Fail($"--{missing.LongName} is required");
        }

        static bool Fail(string reason)
        {
            Console.Error.WriteLine($"Bad command line: {reason}");
            return false;
        }

        /// <summary>One line an option: its names, whether it is required, and its help text.</summary>
        public static string Usage(object options)
        {
            var text = new StringBuilder();
            foreach (var (_, option) in Options(options))
            {
                string names = (option.ShortName != default ? $"-{option.ShortName}, " : "") + $"--{option.LongName}";
                text.AppendLine($"  {names,-28}{(option.Required ? "Required. " : "")}{option.HelpText}");
            }
            return text.ToString();
        }
    }
}
