using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Parses start-up switches written with a leading "-" or "/". Any argument that is neither a
    /// switch nor a value read by a switch is taken as the workspace, and when there are several,
    /// the last one wins.
    /// </summary>
    internal sealed class CommandLineArguments
    {
        private readonly string[] _arguments;

        /// <summary>
        /// Each switch has a canonical name, the alternate spellings typed after the prefix, and
        /// the value keys it reads from the arguments that follow it. Name matching ignores case.
        /// </summary>
        private static readonly CommandLineSwitch[] s_switches = new[]
        {
            new CommandLineSwitch("EditMode", new[] {"E", "Edit"}), 
            new CommandLineSwitch("NoUpgrade", new[] {"N"}), 
            new CommandLineSwitch("STF"),
            new CommandLineSwitch("CS_Monitor"), 
            new CommandLineSwitch("SidedPL", new[] {"S"}),
            new CommandLineSwitch("Report", new[] { "R", "Report" }, "clientId", "userId", "workspace"),
            new CommandLineSwitch("Stats"),
            new CommandLineSwitch("Partner", new [] {"P", "Partner"}, "partnerId")
        };

        private string _workspace = String.Empty;
        private int _valueTokensToSkip;

        public Boolean IsValid { get; private set; }
        public String[] Arguments { get { return _arguments; } }
        public Boolean EditMode { get; private set; }
        public Boolean NoUpgradeMode { get; private set; }
        public Boolean IsRunByStf { get; private set; }
        public Boolean CsMonitorOn { get; private set; }
        public ProblemReportLineArguments ProblemReport { get; private set; }
        public String Workspace { get { return _workspace; } }
        public bool UseSidedProfitLossCalculations { get; private set; }
        public Boolean StatisticsEnabled { get; private set; }
        /// <summary>
        /// -1 stands for no preferred partner, and it stays that way unless the partnerId value
        /// parses as an integer.
        /// </summary>
        public int PreferredPartnerId { get; private set; } = -1;

        class CommandLineSwitch
        {
            /// <summary>
            /// Each value key starts as an empty string, so reading a key that was never supplied
            /// returns "" and throws no exception.
            /// </summary>
            public CommandLineSwitch(string name, string[] alternates = null, params string[] values)
            {
                Name = name;
                Alternates = alternates ?? new string[0];
                Values = new Dictionary<string, string>();
                if (values != null)
                {
                    foreach(var value in values)
                    {
                        Values[value] = "";
                    }
                }
            }

            public string Name { get; private set; }
            public string[] Alternates { get; private set; }
            public Dictionary<string, string> Values { get; private set; }
        }

        private CommandLineArguments()
        {
        }

        /// <summary>
        /// ProblemReport is always given a default, disabled instance, so it is never null even
        /// when no arguments are passed.
        /// </summary>
        public CommandLineArguments(string[] arguments)
            : this()
        {
            ProblemReport = new ProblemReportLineArguments();
            _arguments = arguments;
            // IsValid stays false for a null or empty argument list and becomes true as soon as
            // parsing starts.
            if (arguments != null && arguments.Length != 0)
            {
                Parse(arguments);
            }
        }

        /// <summary>
        /// The command line is parsed
        /// </summary>
        /// <param name="arguments"></param>
        private void Parse(IEnumerable<String> arguments)
        {
            IsValid = true;

            // Value tokens that Report or Partner read are visited here as well and skipped, so
            // they do not overwrite the workspace.
            foreach (string argument in arguments)
            {
                if (_valueTokensToSkip > 0)
                {
                    _valueTokensToSkip--;
                }
                else if(IsCommandLineSwitch(argument, "EditMode"))
                {
                    EditMode = true;
                }
                else if(IsCommandLineSwitch(argument, "NoUpgrade"))
                {
                    NoUpgradeMode = true;
                }
                else if(IsCommandLineSwitch(argument, "STF"))
                {
                    IsRunByStf = true;
                }
                else if(IsCommandLineSwitch(argument, "CS_Monitor"))
                {
                    CsMonitorOn = true;
                }
                else if (IsCommandLineSwitch(argument, "SidedPL"))
                {
                    UseSidedProfitLossCalculations = true;
                }
                else if (IsCommandLineSwitch(argument, "Report"))
                {
                    ParseProblemReportSwitch(argument, arguments);
                }
                else if (IsCommandLineSwitch(argument, "Stats"))
                {
                    StatisticsEnabled = true;
                }
                else if (IsCommandLineSwitch(argument, "Partner"))
                {
                    ParsePartnerSwitch(argument, arguments);
                }
                else
                {
                    _workspace = argument;
                }
            }
        }

        /// <summary>
        /// A Report switch always turns on problem reporting. Values that are missing leave their
        /// keys as "", and the resulting ProblemReport is then marked not valid.
        /// </summary>
        private void ParseProblemReportSwitch(string argument, IEnumerable<string> arguments)
        {
            CommandLineSwitch cmdSwitch = GetCommandLineSwitch(argument, "Report");
            ParseValues(cmdSwitch, argument, arguments);

            ProblemReport = new ProblemReportLineArguments(true, cmdSwitch.Values["clientId"],
                                                                cmdSwitch.Values["userId"],
                                                                cmdSwitch.Values["workspace"]);
        }

        private void ParsePartnerSwitch(string argument, IEnumerable<string> arguments)
        {
            var cmdSwitch = GetCommandLineSwitch(argument, "Partner");
            ParseValues(cmdSwitch, argument, arguments);

            if (int.TryParse(cmdSwitch.Values["partnerId"], out int partnerId))
            {
                PreferredPartnerId = partnerId;
            }
        }

        /// <summary>
        /// Reads name/value pairs after the first argument equal to the typed switch, comparing
        /// without case. If the number of arguments after it is odd, nothing at all is read. For
        /// example, "-R clientId 5 userId 7" gives four arguments after the switch, which form two
        /// pairs.
        /// </summary>
        private void ParseValues(CommandLineSwitch cmdSwitch, string argument, IEnumerable<string> arguments)
        {
            string argumentName = GetCommandLineSwitchNameOrAlternate(cmdSwitch, argument);

            // find arguments after command line switch
            var afters = arguments.SkipWhile(arg => String.Compare(arg, argumentName, StringComparison.OrdinalIgnoreCase) != 0).Skip(1);
            if (afters.Count()%2 != 0) // must be pairs
            { return; }

            // Only as many pairs as the switch has keys are read. The first unknown key stops the
            // reading, which leaves any later keys at "".
            afters = afters.Take(cmdSwitch.Values.Count * 2);
            foreach (var chunk in Chunk(afters, 2))
            {
                if (!cmdSwitch.Values.ContainsKey(chunk.ElementAt(0)))
                { break; }
                cmdSwitch.Values[chunk.ElementAt(0)] = chunk.ElementAt(1);
                _valueTokensToSkip += 2;
            }
        }

        /// <summary>
        /// Returns true only when the argument resolves to the switch with exactly this canonical
        /// name.
        /// </summary>
        private Boolean IsCommandLineSwitch(string argument, string cmdSwitchName)
        {
            var cmdSwitch = GetCommandLineSwitch(argument, cmdSwitchName);
            return cmdSwitch != null && String.CompareOrdinal(cmdSwitch.Name, cmdSwitchName) == 0;
        }

        /// <summary>
        /// Find and return corresponding CommandLineSwitch object for the provided argument
        /// </summary>
        /// <param name="argument">string that denotes the command line switch (can include leading / or -)</param>
        /// <param name="switchName">name of switch to match</param>
        /// <returns></returns>
        private CommandLineSwitch GetCommandLineSwitch(string argument, string switchName)
        {
            // A null or empty argument matches no switch.
            if (String.IsNullOrEmpty(argument))
            { return null; }

            CommandLineSwitch ret = null;

            // argument may need to have the leading slash or minus characters removed
            if (argument.StartsWith("-", StringComparison.Ordinal) || argument.StartsWith("/", StringComparison.Ordinal))
            {
                var temp = argument.Substring(1);
                // The text after the prefix must be non-empty and have no leading or trailing
                // whitespace, so "- E" matches nothing.
                if (!String.IsNullOrEmpty(temp) && String.CompareOrdinal(temp, temp.Trim()) == 0)
                {
                    foreach (var switchObj in s_switches)
                    {
                        if (String.CompareOrdinal(switchObj.Name, switchName) == 0)
                        {
                            if (String.Compare(temp, switchObj.Name, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                ret = switchObj;
                                break;
                            }
                            if (switchObj.Alternates != null)
                            {
                                foreach (var alt in switchObj.Alternates)
                                {
                                    if (String.Compare(temp, alt, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        ret = switchObj;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// given a CommanBLineSwitch, retrieve the switch name that the user may have specified over:
        /// name, alternate switch name
        /// </summary>
        /// <param name="cmdSwtich"></param>
        /// <param name="argument"></param>
        /// <returns></returns>
        private string GetCommandLineSwitchNameOrAlternate(CommandLineSwitch cmdSwtich, string argument)
        {
            // argument may need to have the leading slash or minus characters removed
            string alt = null;
            if (argument.StartsWith("-", StringComparison.Ordinal) || argument.StartsWith("/", StringComparison.Ordinal))
            {
                var temp = argument.Substring(1);
                // This compares the untrimmed-prefix argument, prefix included, with the bare
                // name. So "-EditMode" does not take this branch and falls through to the
                // alternates, where "Report" and "Partner" also appear.
                if (String.CompareOrdinal(cmdSwtich.Name, argument.Trim()) == 0) // user typed name
                { alt = cmdSwtich.Name; }
                else // user typed alternate
                {
                    foreach (var alternate in cmdSwtich.Alternates)
                    {
                        if (String.Compare(temp, alternate, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            alt = alternate;
                            break;
                        }
                    }
                }
            }

            // If nothing matched, alt is null and the result is just the prefix character. The
            // argument must be non-empty here, otherwise indexing it throws.
            return argument[0] + alt;
        }

        /// <summary>
        /// Given a sequence of elements, return that sequence as consecutive substrings of
        /// elements. Final substring might be shorter, but never zero length.
        /// NOTE: size of chunks must divide the source size evenly.
        /// </summary>
        /// <typeparam name="T">Type stored in sequence</typeparam>
        /// <param name="source">Source sequence of elements</param>
        /// <param name="chunksize">Size of substrings in elements</param>
        /// <returns></returns>
        private static IEnumerable<IEnumerable<T>> Chunk<T> (IEnumerable<T> source, int chunksize)
        {
            // Each pass stacks another Skip on top of the source, so the enumeration is deferred
            // and the sequence gets re-walked; the cost grows with the number of chunks.
            while (source.Any())
            {
                yield return source.Take(chunksize);
                source = source.Skip(chunksize);
            }
        }

        /// <summary>
        /// Joins the raw arguments with single spaces and does not quote them, so an argument that
        /// contains a space cannot be told apart from two arguments.
        /// </summary>
        public override string ToString()
        {
            if(_arguments != null)
            {
                StringBuilder argumentString = new StringBuilder();
                for(int i = 0; i < _arguments.Length; i++)
                {
                    if(i != _arguments.Length - 1)
                    {
                        argumentString.Append(_arguments[i] + " ");
                    }
                    else
                    {
                        argumentString.Append(_arguments[i]);
                    }
                }
                return argumentString.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
