/*
 * Sends the bridge's log lines, each tagged with a level, to whatever trace listeners are
 * configured, and every public method goes through Write.
 */
using System;
using System.Diagnostics;

namespace B1CRBridge
{
    /// <summary>
    /// Writes the bridge's log lines to the trace listeners, each with its level.
    /// </summary>
    internal static class Logger
    {
        public static void LogPerf(string message)
        {
            Write(LogLevel.Perf, message + " at " + DateTime.Now.ToString("HH:mm:ss.fff"));
        }

        public static void LogInfo(string format, object[] args)
        {
            // When args is empty the format is written unchanged, so braces in it need no
            // escaping.
            Write(LogLevel.Info, args.Length == 0 ? format : string.Format(format, args));
        }

        public static void LogException(string message, Exception ex)
        {
            LogException(LogLevel.Error, message, ex);
        }

        public static void LogException(LogLevel level, string message, Exception ex)
        {
            Write(level, (message == null ? "" : message + ": ") + ex);
        }

        private static void Write(LogLevel level, string message)
        {
            // The category is "B1CRBridge " followed by the level's text, so listeners can tell
            // the bridge's lines and their levels apart.
            Trace.WriteLine(message, "B1CRBridge " + level);
        }
    }
}
