/*
 * Distribution manifests read from and written to XML, their folder operations, and JSON launch
 * config files.
 */
using System;
using System.IO;
using System.Linq;
using Amazon.MCP.Common.Exceptions;
using Amazon.MCP.Common.Utilities;
using Amazon.MCP.Plugin.Launcher.Models;
using MCP.Common.Contracts.Manifest;
using Xunit;

namespace Amazon.MCP.Common.Tests
{
    /// <summary>
    /// Each test gets a fresh install folder under a uniquely named temporary parent; nothing
    /// creates it up front, so tests that touch the disk create it themselves.
    /// </summary>
    public class ManifestAndLaunchConfigTests : IDisposable
    {
        /// <summary>
        /// Two files: the first has a content length of 1200, hash verification, ingestion and
        /// deployment locations and two signed download URLs; the second has only a length of 34
        /// and an install path, showing the defaults when download data is absent.
        /// </summary>
        private const string ManifestXml = @"<manifest xmlns='http://internal.amazon.com/SoftwareDistributionService/DistributionManifest/1.0'>
  <files>
    <file>
      <content type='application/octet-stream' length='1200'/>
      <installation><local path='bin' name='game.exe'/></installation>
      <verification method='hash' alg='SHA256' data='abcd'/>
      <ingestion><s3 bucket='in' key='k1'/></ingestion>
      <deployment><s3 bucket='out' key='d1'/></deployment>
      <download>
        <signed-url source='S3' url='https://s3.example/game.exe' expires='2027-01-02T03:04:05.678Z'/>
        <signed-url source='CloudFront' url='https://cdn.example/game.exe' expires='2027-01-02T03:04:05.678Z'/>
      </download>
    </file>
    <file>
      <content type='text/plain' length='34'/>
      <installation><local path='data/levels' name='one.txt'/></installation>
    </file>
  </files>
</manifest>";

        /// <summary>
        /// Dispose removes the GUID-named parent, so files a test writes one level above install
        /// are cleaned up too.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "manifest-" + Guid.NewGuid().ToString("n"), "install");

        public void Dispose()
        {
            // Checks first because tests that only parse XML never create the folder.
            if (Directory.Exists(Path.GetDirectoryName(_folder)))
            {
                Directory.Delete(Path.GetDirectoryName(_folder), true);
            }
        }

        private static Manifest Parse(string xml)
        {
            return new ManifestConverter().FromXml(xml);
        }

        /// <summary>
        /// Creates missing parent folders so nested paths can be written directly; a relative path
        /// containing .. lands outside the install folder.
        /// </summary>
        private void WriteFile(string relativePath, string text)
        {
            string path = Path.Combine(_folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        [Fact]
        public void ManifestIsReadQueriedAndWrittenBack()
        {
            Manifest manifest = Parse(ManifestXml);
            ManifestFile game = manifest.Files[0];

            Assert.Equal(2, manifest.Files.Count);
            // Lookup ignores case: BIN/Game.exe matches the entry installed as bin/game.exe.
            Assert.True(manifest.ContainsFile("BIN/Game.exe"));
            Assert.False(manifest.ContainsFile("bin/other.exe"));
            // With no argument every file counts, 1200 + 34 = 1234; passing a list counts only
            // those files, here the second one's 34.
            Assert.Equal(1234, manifest.ComputeTotalSizeInBytes());
            Assert.Equal(34, manifest.ComputeTotalSizeInBytes(manifest.Files.Skip(1).ToList()));
            // The install path joins path and name with the platform separator.
            Assert.Equal(Path.Combine("bin", "game.exe"), game.extractInstallationFilePath());
            // The primary location is expected to be the CloudFront-sourced URL and the secondary
            // the S3 one, although the S3 entry is listed first.
            Assert.Equal("https://cdn.example/game.exe", game.extractPrimaryDownloadLocation());
            Assert.Equal("https://s3.example/game.exe", game.extractSecondaryDownloadLocation());
            Assert.Equal(new DateTime(2027, 1, 2, 3, 4, 5, 678, DateTimeKind.Utc), game.extractDownloadExpire().ToUniversalTime());
            // A storage location renders as bucket/key.
            Assert.Equal("out/d1", game.Deployment.Location.ToString());
            // A file without download entries gives null for the location and DateTime.MinValue
            // for the expiry.
            Assert.Null(manifest.Files[1].extractPrimaryDownloadLocation());
            Assert.Equal(DateTime.MinValue, manifest.Files[1].extractDownloadExpire());

            // Round trip: the written XML is parsed again and compared field by field, the URL
            // list included.
            Manifest back = Parse(new ManifestConverter().ToXml(manifest));

            Assert.Equal(manifest.Files.Select(f => f.extractInstallationFilePath()), back.Files.Select(f => f.extractInstallationFilePath()));
            Assert.Equal(manifest.Files.Select(f => f.Content), back.Files.Select(f => f.Content));
            Assert.Equal(manifest.Files.Select(f => f.Verification), back.Files.Select(f => f.Verification));
            Assert.Equal(game.Ingestion.Location, back.Files[0].Ingestion.Location);
            Assert.Equal(game.DownloadUrls, back.Files[0].DownloadUrls);
        }

        [Fact]
        public void FolderOperationsStayInsideARelativeFolder()
        {
            // Inserts a third file whose install path climbs out with ../, placed before the
            // text/plain entry; the pattern contains a bare newline, which the verbatim string
            // holds only with LF line endings, so the count check confirms the insertion matched.
            Manifest manifest = Parse(ManifestXml.Replace("<file>\n      <content type='text/plain'",
                "<file><installation><local path='../outside' name='deep.txt'/></installation></file>\n    <file>\n      <content type='text/plain'"));
            Assert.Equal(3, manifest.Files.Count);
            Directory.CreateDirectory(_folder);
            // CurrentDirectory is process-wide, so it is saved and restored in finally; while it
            // points at the parent, the relative name install resolves to the test folder.
            string currentDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetDirectoryName(_folder);
            try
            {
                // Folders are made for both regular files, but none for the entry that points
                // outside.
                manifest.CreateDirectories("install");
                Assert.True(Directory.Exists(Path.Combine(_folder, "bin")));
                Assert.True(Directory.Exists(Path.Combine(_folder, "data", "levels")));
                Assert.False(Directory.Exists(Path.Combine(_folder, "..", "outside")));

                WriteFile("bin/game.exe", "game");
                WriteFile("data/levels/one.txt", "level");
                WriteFile("data/notes.txt", "kept");
                WriteFile("../outside/deep.txt", "kept");
                // Only existing manifest files inside the folder count: game.exe's 4 bytes plus
                // one.txt's 5 give 9, since notes.txt is not in the manifest and deep.txt lies
                // outside.
                Assert.Equal(9, manifest.ComputeBytesNeededToHash(new HashCache(), "install"));

                // Deletes manifest files and the folders they leave empty: bin and data/levels go,
                // data stays because of notes.txt, and the outside file is untouched.
                manifest.DeleteFiles("install");

                Assert.False(Directory.Exists(Path.Combine(_folder, "bin")));
                Assert.False(Directory.Exists(Path.Combine(_folder, "data", "levels")));
                Assert.True(File.Exists(Path.Combine(_folder, "data", "notes.txt")));
                Assert.True(File.Exists(Path.Combine(_folder, "..", "outside", "deep.txt")));

                // With the last stray file gone, a second call also removes the now-empty data
                // folder and the install folder itself.
                File.Delete(Path.Combine(_folder, "data", "notes.txt"));
                manifest.DeleteFiles("install");
                Assert.False(Directory.Exists(_folder));
            }
            finally
            {
                Environment.CurrentDirectory = currentDirectory;
            }
        }

        [Fact]
        public void BytesNeededToHashCountExistingFilesWithoutAValidCachedHash()
        {
            Manifest manifest = Parse(ManifestXml);
            var cache = new HashCache();
            string game = Path.Combine(_folder, "bin", "game.exe");
            // one.txt is never written, so only game.exe's 10 bytes count.
            WriteFile("bin/game.exe", "0123456789");

            Assert.Equal(10, manifest.ComputeBytesNeededToHash(cache, _folder));

            // A cached hash for the unchanged file means it need not be hashed again, giving 0.
            cache.SetCachedFileHash(game, "hash");
            Assert.Equal("hash", cache.GetCachedFileHash(game));
            Assert.Equal(0, manifest.ComputeBytesNeededToHash(cache, _folder));

            // Changing the file invalidates its cached entry, so lookup returns null and all 14
            // bytes, 10 plus the 4 appended, count again.
            File.AppendAllText(game, "more");
            Assert.Null(cache.GetCachedFileHash(game));
            Assert.Equal(14, manifest.ComputeBytesNeededToHash(cache, _folder));
        }

        [Fact]
        public void VersionTwoLaunchConfigIsRead()
        {
            // The JSON uses single quotes; the schema version is a string here and a number in the
            // bare file below, and both are accepted.
            WriteFile("launch.json", "{ 'SchemaVersion': '2', 'Main': { 'Command': 'bin/game.exe', 'Args': ['-w'] }, 'PostInstall': [ { 'Command': 'bin/setup.exe' } ] }");

            var config = new JsonLaunchConfigProvider().GetLaunchConfig(_folder, "launch.json");

            Assert.Equal("bin/game.exe", config.Main.Command);
            Assert.Equal(new[] { "-w" }, config.Main.Args);
            Assert.Equal("bin/setup.exe", config.PostInstall.Single().Command);
            // A command with no Args gets an empty list, not null.
            Assert.Empty(config.PostInstall.Single().Args);

            WriteFile("bare.json", "{ 'SchemaVersion': 2, 'Main': { 'Command': 'game' } }");
            // A missing PostInstall section likewise yields an empty list.
            Assert.Empty(new JsonLaunchConfigProvider().GetLaunchConfig(_folder, "bare.json").PostInstall);
        }

        [Fact]
        public void UnusableLaunchConfigs()
        {
            var provider = new JsonLaunchConfigProvider();
            WriteFile("bad.json", "{ not json");
            WriteFile("v1.json", "{ 'SchemaVersion': '1', 'Main': { 'Command': 'game' } }");

            // A missing file returns null rather than throwing, while unparsable JSON throws with
            // the file name in the message, and schema version 1 is refused.
            Assert.Null(provider.GetLaunchConfig(_folder, "missing.json"));
            var ex = Assert.Throws<InvalidLaunchConfigException>(() => provider.GetLaunchConfig(_folder, "bad.json"));
            Assert.Contains("bad.json", ex.Message);
            Assert.Throws<InvalidLaunchConfigException>(() => provider.GetLaunchConfig(_folder, "v1.json"));
        }
    }
}
