using System;
using System.Collections.Generic;
using System.Linq;

namespace _Absorber.Core.Config
{
    /// <summary>
    /// Parses "-Name value" style arguments into known Args. Names match enum members
    /// case-insensitively with leading dashes stripped, so "--serverip" maps to ServerIp.
    /// </summary>
    public class CommandLineArgsWrapper
    {
        /// <summary>
        /// This enum should mirror commandLineArgs available in the Absorber projects. If any are added,
        /// and they are intended to be user-facing, add the command here as well
        /// </summary>
        public enum Args
        {
            ServerIp,
            ServerPort,
            SimulationIp,
            HololensIp,
            HololensBitRate,
            HololensVideoCodec,
            PlayerName,
            Host,
            HideDebugGUI,
            Offline,
            RoomId,
            Guid,
            RoomName,
            AudioPort,
            AppMode,
            Language,
            Services,
            FileServerUrl,
            GeoServerUrl,
            VideoServerUrl,
            CatalogUrl
        }

        /// <summary>
        /// Raw arguments passed into the application
        /// </summary>
        string[] _args;

        /// <summary>
        /// All command line entities that come with a directly preceeding enum
        /// </summary>
        Dictionary<Args, string> _argumentsWithValues;

        /// <summary>
        /// All command line entities that exist (even without a directly associated value)
        /// </summary>
        public List<Args> AllArgs { get; private set; }

        public CommandLineArgsWrapper()
        {
            LoadArgs(Environment.GetCommandLineArgs());
        }

        /// <summary>
        /// Use for debugging, testing, etc.
        /// </summary>
        /// <param name="argsList"></param>
        public CommandLineArgsWrapper(string argsList)
        {
            // The text is split on single spaces only, so quoted values containing spaces are
            // split into several segments.
            var splitList = argsList.Split(' ');
            LoadArgs(splitList);
        }

        private void LoadArgs(string[] argsIn)
        {
            _args = argsIn;
            _argumentsWithValues = new Dictionary<Args, string>();
            AllArgs = new List<Args>();

            for (int i = 0; i < _args.Length; i++)
            {
                var compArg = _args[i];
                // Completely ignore the args we don't expect
                if (!compArg.StartsWith('-') || !Enum.TryParse(compArg.Trim('-'), true, out Args enumArg))
                {
                    continue;
                }

                var argVal = GetValueFromLookup(i);

                // Flags with no value are recorded only in AllArgs, so GetArgValue returns empty
                // for them.
                if (argVal != string.Empty)
                {
                    // Dictionary.Add throws if the same argument appears twice with a value.
                    _argumentsWithValues.Add(enumArg, argVal);
                }

                AllArgs.Add(enumArg);
            }
        }

        /// <summary>
        /// Get the value of a command line argument value
        /// </summary>
        /// <param name="lookup"></param>
        /// <returns></returns>
        public string GetArgValue(Args lookup)
        {
            if (_argumentsWithValues.TryGetValue(lookup, out var value))
            {
                return value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Does the argument set have a given directive?
        /// </summary>
        /// <param name="lookup"></param>
        /// <returns></returns>
        public bool HasArg(Args lookup)
        {
            return AllArgs.Contains(lookup);
        }

        /// <summary>
        /// Collects the value segments that follow a directive
        /// </summary>
        /// <param name="argId">The index of of the commandline argument that we're looking for</param>
        /// <returns></returns>
        private string GetValueFromLookup(int argId)
        {
            var finalString = string.Empty;

            // Move along from the currently known arg to the next one, continue appending until we find another directive
            var distanceToNextArg = 1;
            while (argId + distanceToNextArg < _args.Length)
            {
                var nextArg = _args[argId + distanceToNextArg];
                if (nextArg.StartsWith('-'))
                {
                    break;
                }

                // This concatenation has no spaces. It only survives when there is exactly one
                // segment, because multiple segments are rejoined with spaces below.
                finalString += nextArg;
                distanceToNextArg++;
            }

            // Terminal directive -> might be something like '--help' so exit
            // the distance will be 1 ( TO + 1 for the directive) if we ended on the first round
            if (distanceToNextArg == 1)
            {
                return finalString;
            }

            // We found more than one segment, keep going
            var sliceBetween = new Span<string>(_args, argId + 1, distanceToNextArg - 1);
            
            // Theoretically we could use directory paths to still be functional
            finalString = sliceBetween.ToArray().Aggregate((x,y) => $"{x} {y}");

            return finalString;
        }
    }
}
