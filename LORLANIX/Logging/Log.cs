using System;
using System.IO;
using System.Reflection;

namespace LORLANIX.Utils.Logging
{
    /// <summary>
    /// Appends timestamped lines to one log file in the temp folder, named after the program.
    /// </summary>
    public static class Log
    {
        private static readonly object syncRoot = new object();

        public static string FileName { get; } = Path.Combine(Path.GetTempPath(), (Assembly.GetEntryAssembly()?.GetName().Name ?? "LORLANIX") + ".log");

        public static void Message(string message) => Write("INFO", message);

        public static void Header(string message) => Write("=====", message);

        public static void Warning(string message) => Write("WARNING", message);

        public static void Error(string message) => Write("ERROR", message);

        public static void Details(string message) => Write("DETAILS", message);

        /// <summary>
        /// Returns the exception, so a caller can write throw Log.Exception(x).
        /// </summary>
        public static Exception Exception(Exception x)
        {
            Write("EXCEPTION", x.ToString());
            return x;
        }

        public static Exception Exception(Exception x, string message)
        {
            Write("EXCEPTION", message + Environment.NewLine + x);
            return x;
        }

        private static void Write(string level, string message)
        {
            lock (syncRoot)
            {
                File.AppendAllText(FileName, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level}: {message}{Environment.NewLine}");
            }
        }
    }
}
