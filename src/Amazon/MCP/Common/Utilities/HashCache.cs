/*
 * Remembers the hash of each file together with the length and last write time the file had when
 * it was hashed; once either changes, the cached hash is stale and no longer returned.
 */
using System;
using System.Collections.Concurrent;
using System.IO;

namespace Amazon.MCP.Common.Utilities
{
    public class HashCache
    {
        private readonly ConcurrentDictionary<string, Entry> _entries = new ConcurrentDictionary<string, Entry>();

        public string GetCachedFileHash(string path)
        {
            Entry entry;
            var info = new FileInfo(path);
            if (!_entries.TryGetValue(info.FullName, out entry) || !info.Exists)
            {
                return null;
            }

            return entry.Length == info.Length && entry.LastWriteTimeUtc == info.LastWriteTimeUtc ? entry.Hash : null;
        }

        public void SetCachedFileHash(string path, string hash)
        {
            var info = new FileInfo(path);
            _entries[info.FullName] = new Entry { Length = info.Length, LastWriteTimeUtc = info.LastWriteTimeUtc, Hash = hash };
        }

        private class Entry
        {
            public long Length;
            public DateTime LastWriteTimeUtc;
            public string Hash;
        }
    }
}
