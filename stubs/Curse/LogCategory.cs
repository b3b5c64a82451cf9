/*
 * Stand-in for Curse.Logging: a named log category. Each call appends one line (time, name, level,
 * message, exception) to <temp>/Curse/<name>.log.
 */
using System;
using System.IO;

namespace Curse.Logging
{
    public class LogCategory
    {
        private static readonly object _fileLock = new object();
        private readonly string _name;

        public LogCategory(string name)
        {
            _name = name;
        }

        public void Debug(string message)
        {
            Write("Debug", message, null);
        }

        public void Info(string message)
        {
            Write("Info", message, null);
        }

        public void Warn(string message)
        {
            Write("Warn", message, null);
        }

        public void Error(Exception ex, string message)
        {
            Write("Error", message, ex);
        }

        private void Write(string level, string message, Exception ex)
        {
            string folder = Path.Combine(Path.GetTempPath(), "Curse");
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}{4}{5}", DateTime.Now, _name, level, message, ex == null ? "" : " ", ex);
            lock (_fileLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, _name + ".log"), line + Environment.NewLine);
            }
        }
    }
}
