/*
 * Holds the list of files a distribution manifest describes and acts on them against a local
 * install folder. A manifest is built either by XmlSerializer, using the attributes, or from an
 * XDocument. The XDocument route also stores the document's namespace in the static NS, which
 * every nested element constructor reads through FirstChildElement. The folder methods join each
 * file's installation path to the folder and skip any path that resolves outside it, then create
 * directories, delete files or sum the on-disk sizes that still need hashing.
 * ComputeTotalSizeInBytes instead sums declared content lengths, with an optional filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using Amazon.MCP.Common.Utilities;

namespace MCP.Common.Contracts.Manifest
{
    /// <summary>
    /// XmlSerializer writes the root in this fixed namespace, while parsing from an XDocument takes
    /// whatever namespace the document root uses.
    /// </summary>
    [XmlRoot(ElementName = "manifest", 
             Namespace = "http://internal.amazon.com/SoftwareDistributionService/DistributionManifest/1.0")]
    public class Manifest
    {
        [XmlArray("files")]
        [XmlArrayItem("file")]
        public List<ManifestFile> Files { get; set; }

        /// <summary>
        /// Shared by all manifests and all element constructors below; each parsed document
        /// overwrites it, so the namespace of the last document parsed is the one used.
        /// </summary>
        public static XNamespace NS;

        public const string TimeFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";

        public Manifest()
        {
            Files = new List<ManifestFile>();
        }

        /// <summary>
        /// The root namespace is stored before any ManifestFile is built, because their child
        /// lookups depend on it. Only file elements under files elements of the root are read, and
        /// several files elements are merged into one list.
        /// </summary>
        public Manifest(XDocument doc) : this()
        {
            NS = doc.Root.Name.Namespace;
            foreach (var filesElement in doc.Root.Elements(NS + "files"))
            {
                foreach (var element in filesElement.Elements(NS + "file"))
                {
                    Files.Add(new ManifestFile(element));
                }
            }
        }
        
        /// <summary>
        /// Both sides have forward slashes turned into backslashes and case ignored, so "Bin/a.dll"
        /// matches "bin\A.DLL".
        /// </summary>
        public bool ContainsFile(string file)
        {
            string fileName = file.Replace('/', '\\');
            foreach (ManifestFile f in Files)
            {
                if (f.Installation.Location.FilePath.Replace('/', '\\')
                    .Equals(fileName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates the parent directory of every listed file under folder, skipping paths that
        /// resolve outside it; directories that already exist are left alone.
        /// </summary>
        public void CreateDirectories(string folder)
        {
            foreach (ManifestFile file in Files)
            {
                // If the manifest path is rooted, Path.Combine returns it unchanged, which the
                // IsInsideFolder check then rejects unless it lies under folder.
                string filePath = Path.Combine(folder, file.extractInstallationFilePath());
                if (!IsInsideFolder(folder, filePath))
                {
                    continue;
                }
                string fileDir = Path.GetDirectoryName(filePath);

                if (!Directory.Exists(fileDir))
                {
                    Directory.CreateDirectory(fileDir);
                }
            }
        }

        /// <summary>
        /// Deletes each listed file that exists inside folder and then calls
        /// FileUtilities.DeleteEmptyFolders on folder; files not named in the manifest are not
        /// touched.
        /// </summary>
        public void DeleteFiles(string folder)
        {
            foreach (ManifestFile file in Files)
            {
                string filePath = Path.Combine(folder, file.extractInstallationFilePath());
                
                if (!IsInsideFolder(folder, filePath))
                {
                    continue;
                }

                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }

            FileUtilities.DeleteEmptyFolders(folder);
        }

        /// <summary>
        /// Contains relies on ManifestFile equality, which this class leaves as reference equality,
        /// so the list must hold the very instances taken from Files.
        /// </summary>
        public long ComputeTotalSizeInBytes(List<ManifestFile> filesToDownload)
        {
            return this.ComputeTotalSizeInBytes(file => filesToDownload.Contains(file));
        }

        /// <summary>
        /// Adds Content.Length for each file that passes includeFilter, or for every file when the
        /// filter is null; e.g. lengths 100 and 250 with a filter passing only the first give 100,
        /// and an empty manifest gives 0.
        /// </summary>
        public long ComputeTotalSizeInBytes(Predicate<ManifestFile> includeFilter = null)
        {
            long sumSize = 0;
            foreach(var file in Files)
            {
                bool include = true;
                if (includeFilter != null)
                {
                    include = includeFilter(file);
                }

                if (include)
                {
                    sumSize += file.Content.Length;
                }
            }

            return sumSize;
        }

        /// <summary>
        /// Lengths come from the files on disk, not from the manifest, so a file already present
        /// counts at its current size even if that differs from its declared content length.
        /// </summary>
        public long ComputeBytesNeededToHash(HashCache cache, string folder)
        {
            long sumSize = 0;

            foreach(var file in Files)
            {
                var localFilePath = Path.Combine(folder, file.extractInstallationFilePath());
                if (!IsInsideFolder(folder, localFilePath))
                {
                    continue;
                }

                // Only count files that already exist that we don't have a cached hash for.  If the file
                // doesn't already exist we will download it, which is much cheaper.
                if(File.Exists(localFilePath) && cache.GetCachedFileHash(localFilePath) == null)
                {
                    var info = new FileInfo(localFilePath);
                    sumSize += info.Length;
                }
            }

            return sumSize;
        }

        /// <summary>
        /// Resolves folder (null or empty meaning the current directory) and the combined path to
        /// absolute form, then tests, ignoring case, that the path starts with folder plus a
        /// trailing separator. Example: folder C:\Games and path C:\Games\..\x.dll resolve to
        /// C:\x.dll, which fails; the added separator also keeps C:\GamesOld\y from passing as
        /// inside C:\Games. The path is the one the caller already joined to folder.
        /// </summary>
        private static bool IsInsideFolder(string folder, string filePath)
        {
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? baseDir
                : baseDir + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }
    }
}
