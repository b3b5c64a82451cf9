/*
 * Declares the install helper app's command-line options for CommandLineParser and rebuilds its
 * command line: -d when in developer mode, then -a and -n only when their value is non-empty.
 */
using System;
using System.Collections.Generic;
using CommandLine;

namespace Amazon.MCP.Common.CommandLineParser
{
    public class TwitchInstallHelperArg
    {
        [Option('d', "devmode", HelpText = "Developer mode")]
        public bool DevMode { get; set; }

        [Option('a', "appdata", HelpText = "Application data folder override")]
        public string AppDataLocationOverride { get; set; }

        [Option('n', "pipe", HelpText = "Name of the IPC pipe to connect to")]
        public string IpcPipeName { get; set; }

        public string[] Args
        {
            get
            {
                var args = new List<string>();

                if (DevMode)
                {
                    args.Add("-d");
                }

                if (!String.IsNullOrEmpty(AppDataLocationOverride))
                {
                    args.Add("-a");
                    args.Add(AppDataLocationOverride);
                }

                if (!String.IsNullOrEmpty(IpcPipeName))
                {
                    args.Add("-n");
                    args.Add(IpcPipeName);
                }

                return args.ToArray();
            }
        }
    }
}
