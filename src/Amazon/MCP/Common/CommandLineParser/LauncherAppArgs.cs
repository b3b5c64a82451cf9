/*
 * Declares the launcher's command-line options for CommandLineParser and can rebuild a command
 * line from the parsed values. Args emits mode, product id, user, language and the debug flag in
 * that order, skipping empty strings. LogSafeArgsString produces the same line with the user value
 * replaced, for logging. Equality comes from Equ, which compares the option values member by
 * member.
 */
using System;
using System.Collections.Generic;
using Equ;
using CommandLine;
using System.Linq;


namespace Amazon.MCP.Common.CommandLineParser
{
    public class LauncherAppArgs : MemberwiseEquatable<LauncherAppArgs>
    {
        public enum Modes
        {
            Install,
            Update,
            Migrate,
            MigratePreview,
        }

        /// <summary>
        /// Install and Update are the modes listed as needing a product id; the Option attributes
        /// here do not require one.
        /// </summary>
        public static readonly Modes[] REQUIRES_GAME_ID = { Modes.Update, Modes.Install };

        public LauncherAppArgs()
        {

        }

        [Option('m', "mode", HelpText = "The mode of the app", Required = true)]
        public Modes Mode { get; set; }

        [Option('p', "productid", HelpText = "The product id")]
        public string ProductId { get; set; }

        [Option('i', "productargsignorecfg", HelpText = "Don't use product args from app config")]
        public bool ProductArgsIgnoreCfg { get; set; }

        [OptionArray('a', "productargs", HelpText = "Optional product args when launching (add product args as normal args after this one). Make sure this is the last arg in your arg list, as it will consume all the rest.")]
        public string[] ProductArgs { get; set; }

        [Option('u', "user", HelpText = "The User To Run As")]
        public string User { get; set; }

        [Option('d', null, HelpText = "Fire Debugger")]
        public bool Debug { get; set; }

        [Option('r', "devDir", HelpText = "Developer install directory")]
        public string DeveloperInstallDirectory { get; set; }

        [Option('l', "language", HelpText = "Language for UI, should be a locale-code (ex: en or en-gb,en-us,etc. for English)")]
        public string LanguageCode { get; set; }

        /// <summary>
        /// Builds short flags in a fixed order: -m always, then -p, -u and -l only when their value
        /// is non-empty, then -d when Debug is set. For example, Install with product "abc" and
        /// Debug gives -m Install -p abc -d. ProductArgs, ProductArgsIgnoreCfg and
        /// DeveloperInstallDirectory are not emitted, and each read builds a new array.
        /// </summary>
        public string[] Args
        {
            get
            {
                var args = new List<string>() {
                    "-m", Mode.ToString()
                };

                if (!String.IsNullOrEmpty(ProductId))
                {
                    args.Add("-p");
                    args.Add(ProductId);

                }

                if (!String.IsNullOrEmpty(User))
                {
                    args.Add("-u");
                    args.Add(User);
                }

                if (!String.IsNullOrEmpty(LanguageCode))
                {
                    args.Add("-l");
                    args.Add(LanguageCode);
                }

                if (Debug)
                {
                    args.Add("-d");
                }

                return args.ToArray();
            }
        }

        public string ArgsString
        {
            get { return String.Join(" ", Args); }
        }

        /// <summary>
        /// Same as command line args, but masks the user value
        /// </summary>
        public string LogSafeArgsString()
        {
            // Works on a copy of Args and replaces the token after the first "-u"; since Args puts
            // -u after -m and -p, "-m Update -p abc -u bob" becomes "-m Update -p abc -u SKIP".
            List<string> safeArgs = Args.ToList();
            if (safeArgs.Contains("-u"))
            {
                int userIndex = safeArgs.IndexOf("-u");
                // The bound check keeps a trailing "-u" from indexing past the end of the list.
                if (userIndex + 1 < safeArgs.Count)
                {
                    safeArgs[userIndex + 1] = "SKIP";
                }
            }

            return String.Join(" ", safeArgs);
        }
    }
}
