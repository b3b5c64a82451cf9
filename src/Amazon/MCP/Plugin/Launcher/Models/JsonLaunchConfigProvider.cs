/*
 * Reads a game's JSON launch settings file from its install folder and returns the next step of a
 * version 2 config. An unreadable file is logged and yields null. Unparsable JSON, or any schema
 * version other than "2", throws InvalidLaunchConfigException.
 */
using System;
using System.IO;
using Amazon.MCP.Common.Contracts;
using Amazon.MCP.Common.Data;
using Amazon.MCP.Common.Exceptions;

namespace Amazon.MCP.Plugin.Launcher.Models
{
    public class JsonLaunchConfigProvider : ILaunchConfigProvider
    {
        public LaunchConfig GetLaunchConfig(string installFolder, string file)
        {
            var json = "";
            var fullPath = Path.Combine(installFolder, file);

            try
            {
                // FileShare.ReadWrite lets the read succeed while another process has the file
                // open for writing.
                using (var sr = new StreamReader(new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    json = sr.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                Serilog.Log.Error($"[JSN] {file} could not be read for game: {fullPath} {e.Message}");
                return null;
            }

            SchemaVersionObject launchConfigSchema;

            try
            {
                launchConfigSchema = SchemaVersionObject.FromJson(json);
            }
            catch (Exception e)
            {
                Serilog.Log.Error($"[JSN] Json parsing error: {e}");
                throw new InvalidLaunchConfigException(fullPath);
            }

            if (launchConfigSchema.SchemaVersion != "2")
            {
                throw new InvalidLaunchConfigException(fullPath);
            }
            
            // The text is parsed twice: once for the version only, then fully as version 2.
            return LaunchConfigV2.FromJson(json).Next();
        }
    }
}
