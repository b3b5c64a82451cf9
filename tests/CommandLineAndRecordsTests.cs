/*
 * Command line, exit codes, stored records, shortcuts, hashing and metric names.
 */
using System;
using System.IO;
using Amazon.MCP.Common.CommandLineParser;
using Amazon.MCP.Common.Contracts;
using Amazon.MCP.Common.Messages;
using Amazon.MCP.Common.Resources;
using Amazon.MCP.Common.Utilities;
using CommandLine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Amazon.MCP.Common.Tests
{
    /// <summary>
    /// Checks with xUnit facts that launcher arguments parse, rebuild and compare by value, and
    /// that exit results map to integer codes and back within each family. Further facts check that
    /// stored records survive JSON and compare by value, that shortcuts are written and removed
    /// through a driver, and that hashing, Unix time, metric names and the app version give known
    /// values. Parse is shared by several facts and fails the test itself when parsing fails.
    /// </summary>
    public class CommandLineAndRecordsTests
    {
        /// <summary>
        /// Fails the calling test at once if the parser rejects the arguments, so later assertions
        /// never run on a half-filled LauncherAppArgs.
        /// </summary>
        private static LauncherAppArgs Parse(params string[] args)
        {
            var parsed = new LauncherAppArgs();
            Assert.True(Parser.Default.ParseArguments(args, parsed));
            return parsed;
        }

        [Fact]
        public void CommandLineIsParsedRebuiltAndComparedByValue()
        {
            // Everything after -a is taken as product arguments, so fast and x appear in
            // ProductArgs and not in ArgsString.
            string[] line = { "-m", "Update", "-p", "prod1", "-u", "bob", "-l", "en-gb", "-d", "-a", "fast", "x" };
            LauncherAppArgs args = Parse(line);

            Assert.Equal(LauncherAppArgs.Modes.Update, args.Mode);
            Assert.Equal(new[] { "fast", "x" }, args.ProductArgs);
            Assert.Equal("-m Update -p prod1 -u bob -l en-gb -d", args.ArgsString);
            // The expected text shows that the value after -u is replaced with SKIP and every
            // other option is kept as it was.
            Assert.Equal("-m Update -p prod1 -u SKIP -l en-gb -d", args.LogSafeArgsString());
            // Round trip: parsing the rebuilt Args again must give the same Args.
            Assert.Equal(Parse(args.Args).Args, args.Args);

            // Two parses of one line must be equal and have equal hash codes, while changing only
            // the locale or only a product argument must break equality, so both take part in the
            // comparison.
            Assert.Equal(Parse(line), args);
            Assert.Equal(Parse(line).GetHashCode(), args.GetHashCode());
            Assert.NotEqual(Parse("-m", "Update", "-p", "prod1", "-u", "bob", "-l", "fr", "-d", "-a", "fast", "x"), args);
            Assert.NotEqual(Parse("-m", "Update", "-p", "prod1", "-u", "bob", "-l", "en-gb", "-d", "-a", "slow", "x"), args);
        }

        [Fact]
        public void LogSafeArgsStringWithoutUserIsTheArgsString()
        {
            Assert.Equal("-m Install -p prod1", Parse("-m", "Install", "-p", "prod1").LogSafeArgsString());
        }

        [Fact]
        public void ExitCodesGoBothWaysForEachFamily()
        {
            var app = new ExitResult(EAppResult.NoProductIdInArgs);
            var install = new ExitResult(EInstallUpdateProductResult.Failed);
            var migration = new ExitResult(EMigrationResult.GameMigrationFailure);

            // The expected values are 5 for the app result, 1002 for the install result and 2003
            // for the migration result, so each family is told apart by its code.
            Assert.Equal(5, app.ToExitCodeInt());
            Assert.Equal(1002, install.ToExitCodeInt());
            Assert.Equal(2003, migration.ToExitCodeInt());
            Assert.Equal("1002:InstallUpdateProduct/Failed", install.ToString());

            Assert.Equal(EAppResult.NoProductIdInArgs, ExitResult.TryDeduceFromExitCodeInt(5).AppResult);
            Assert.Equal(EInstallUpdateProductResult.Failed, ExitResult.TryDeduceFromExitCodeInt(1002).InstallUpdateProductResult);
            ExitResult deduced = ExitResult.TryDeduceFromExitCodeInt(2003);
            Assert.Equal(ExitResult.EResultType.Migration, deduced.Type);
            Assert.Equal(EMigrationResult.GameMigrationFailure, deduced.MigrationResult);
            // Code 1000 must decode to a result, since calling IsAppSuccess on null would throw,
            // but that result must not count as app success.
            Assert.True(ExitResult.TryDeduceFromExitCodeInt(0).IsAppSuccess());
            Assert.False(ExitResult.TryDeduceFromExitCodeInt(1000).IsAppSuccess());
        }

        [Fact]
        public void ExitCodesNoFamilyHoldsGiveNull()
        {
            // Codes that match no family must give null rather than throw.
            Assert.Null(ExitResult.TryDeduceFromExitCodeInt(7));
            Assert.Null(ExitResult.TryDeduceFromExitCodeInt(1003));
            Assert.Null(ExitResult.TryDeduceFromExitCodeInt(3000));
        }

        [Fact]
        public void ProductInfoGoesThroughJsonAndBack()
        {
            var info = new GameProductInfoV1
            {
                Id = "entry1",
                ProductTitle = "A Game",
                ProductId = new ProductId("amzn1.adg.product.1"),
                ProductDetails = new ProductDetails { ProductIconUrl = "https://icons.example/1.png" },
                State = GameProductInfoV1.STATE_LIVE
            };

            // Round trip with default Json.NET settings; the result must equal the original by
            // value, including the nested ProductId and ProductDetails.
            string json = JsonConvert.SerializeObject(info);
            var back = JsonConvert.DeserializeObject<GameProductInfoV1>(json);

            Assert.Equal(info, back);
            Assert.Equal("amzn1.adg.product.1", back.ProductId.ToString());
            // The stored JSON must carry no Type or StoragePrefix property.
            Assert.Null(JObject.Parse(json).Property("Type"));
            Assert.Null(JObject.Parse(json).Property("StoragePrefix"));
            // The two objects were equal although they are separate instances, and changing one
            // nested field breaks that, so ProductDetails is compared by value.
            back.ProductDetails.ProductIconUrl = "other";
            Assert.NotEqual(info, back);
        }

        [Fact]
        public void UserLogsCompareByValue()
        {
            // The second pair differs only in Date, by one day, and that alone must make the logs
            // unequal.
            var date = new DateTime(2026, 1, 2);
            Assert.Equal(new UserLog { Id = "bob", Date = date }, new UserLog { Id = "bob", Date = date });
            Assert.NotEqual(new UserLog { Id = "bob", Date = date }, new UserLog { Id = "bob", Date = date.AddDays(1) });
        }

        [Fact]
        public void GameStateInfoComparesGamesByProductId()
        {
            // Builds a new Game and ProductId on each call, so the equality checks below cannot
            // rest on shared references.
            Func<string, GameStateInfo> state = id => new GameStateInfo
            {
                GameRef = new Game { ProductId = new ProductId(id) },
                InstallState = EGameInstallState.InstalledAndNeedsUpdate
            };

            // Equal product ids make the states equal and different ids make them unequal, and
            // comparing with null gives false without throwing.
            Assert.True(state("p1").Equals(state("p1")));
            Assert.False(state("p1").Equals(state("p2")));
            Assert.False(state("p1").Equals(null));
            // InstalledAndNeedsUpdate must count as installed but not as up to date.
            Assert.True(state("p1").Installed);
            Assert.False(state("p1").IsUpToDate);
        }

        [Fact]
        public void ShortcutIsCreatedAndRemovedThroughTheDriver()
        {
            // A new folder under the temp path for each run keeps the shortcut files of separate
            // runs apart.
            var driver = new FileShortcutDriver(Path.Combine(Path.GetTempPath(), "shortcuts-" + Guid.NewGuid().ToString("n")));
            var generator = new ShortcutGenerator(driver, new TestOSDriver());

            string path = generator.CreateShortcut(ShortcutLocation.Desktop, "A Game", "Play it", Parse("-m", "Install", "-p", "prod1"));

            // FileShortcutDriver writes the target, a space and the arguments, so this content
            // shows that the generator passed /opt/launcher/Launcher.exe as the target and the
            // rebuilt args as the arguments; the description is not written.
            Assert.Equal("/opt/launcher/Launcher.exe -m Install -p prod1", File.ReadAllText(path));
            generator.RemoveShortcut(path);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void HashesAndUnixTime()
        {
            // The expected values are the well-known MD5 and SHA-1 digests of abc (the bytes 97,
            // 98, 99) in lowercase hex.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc".ToHashString());
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", new byte[] { 97, 98, 99 }.ToHash("SHA1").ToHexString());
            // One second and 500 ms after the epoch gives 1500, so ToUnixTime counts milliseconds.
            Assert.Equal(1500L, new DateTimeOffset(1970, 1, 1, 0, 0, 1, 500, TimeSpan.Zero).ToUnixTime());
        }

        [Fact]
        public void MetricNamesAreLookedUp()
        {
            Assert.Equal("Cancel", MetricStrings.METRIC_Cancel);
            Assert.Equal("Version", MetricStrings.SOURCE_Version);
        }

        [Fact]
        public void AppVersionIsReadFromTheAssembly()
        {
            Assert.NotEqual(VersionUtilities.UNKNOWN_VERS, VersionUtilities.GetAppVersion());
            Assert.Contains(VersionUtilities.GetAppVersion(), new Configuration.AppInfo().HttpUserAgentName);
        }

        /// <summary>
        /// Test driver that writes a plain text file in place of a real shortcut at
        /// &lt;folder&gt;/&lt;location&gt;/&lt;base name&gt;.desktop; the description, icon
        /// location and icon offset are ignored.
        /// </summary>
        private class FileShortcutDriver : IShortcutDriver
        {
            private readonly string _folder;

            public FileShortcutDriver(string folder)
            {
                _folder = folder;
            }

            public string CreateShortcut(ShortcutLocation location, string shortcutBaseName, string targetPath, string description, string arguments, string iconLocation, int iconOffset)
            {
                string path = Path.Combine(_folder, location.ToString(), shortcutBaseName + ".desktop");
                // Creates the location subfolder on first use, since the folder given to the
                // constructor does not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, targetPath + " " + arguments);
                return path;
            }

            public void RemoveShortcut(string shortcutPath)
            {
                // File.Delete does nothing when the file is already missing and its folder exists.
                File.Delete(shortcutPath);
            }
        }
    }
}
