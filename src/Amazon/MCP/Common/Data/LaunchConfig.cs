/*
 * The launch settings of a game's install folder: the main command and the commands to run once
 * after install. LaunchConfigV2 is the file as written (schema version 2); Next() turns it into a
 * LaunchConfig where absent args are empty arrays and an absent post-install list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Amazon.MCP.Common.Data
{
    public class LaunchCommand
    {
        public string Command { get; set; }

        public string[] Args { get; set; }
    }

    public class LaunchConfig
    {
        public LaunchCommand Main { get; set; }

        public List<LaunchCommand> PostInstall { get; set; }
    }

    public class LaunchConfigV2 : SchemaVersionObject
    {
        public LaunchCommand Main { get; set; }

        public List<LaunchCommand> PostInstall { get; set; }

        public static new LaunchConfigV2 FromJson(string json)
        {
            return JsonConvert.DeserializeObject<LaunchConfigV2>(json);
        }

        public LaunchConfig Next()
        {
            return new LaunchConfig
            {
                Main = Normalize(Main),
                PostInstall = (PostInstall ?? new List<LaunchCommand>()).Select(Normalize).ToList()
            };
        }

        private static LaunchCommand Normalize(LaunchCommand command)
        {
            return command == null ? null : new LaunchCommand { Command = command.Command, Args = command.Args ?? new string[0] };
        }
    }
}
