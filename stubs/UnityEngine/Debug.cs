// Stand-in for Unity's UnityEngine.Debug, ILogger (Debug.unityLogger), LogType and
// StackTraceUtility: messages go to stdout as "[Type] message" (an exception followed by its stack
// trace) and raise Application.logMessageReceived.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(LogType logType, object message)
        {
            if (!logEnabled) return;
            Debug.Write(logType, message == null ? "Null" : message.ToString(), logType == LogType.Log ? "" : new StackTrace(2, true).ToString());
        }
    }

    public static class Debug
    {
        static readonly Logger s_Logger = new Logger();

        public static ILogger unityLogger { get { return s_Logger; } }

        internal static void ResetState() { s_Logger.logEnabled = true; }

        internal static void Write(LogType type, string message, string stackTrace)
        {
            Console.WriteLine("[" + type + "] " + message);
            // An exception is shown with its stack trace, as in the player log.
            if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace)) Console.WriteLine(stackTrace);
            Application.RaiseLog(message, stackTrace ?? "", type);
        }

        public static void Log(object message) { s_Logger.Log(LogType.Log, message); }
        public static void LogWarning(object message) { s_Logger.Log(LogType.Warning, message); }
        public static void LogError(object message) { s_Logger.Log(LogType.Error, message); }

        public static void LogException(Exception exception) { LogException(exception, null); }

        /// <summary>
        /// The context object is ignored here; in Unity it is the object the Editor highlights when
        /// the logged entry is selected.
        /// </summary>
        public static void LogException(Exception exception, Object context)
        {
            if (!s_Logger.logEnabled) return;
            string stack = exception.StackTrace ?? "";
            Console.WriteLine("[Exception] " + exception.GetType().Name + ": " + exception.Message + (stack.Length > 0 ? "\n" + stack : ""));
            Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, stack, LogType.Exception);
        }
    }

    public static class StackTraceUtility
    {
        /// <summary>
        /// Gives .NET's own StackTrace text, not the frame format Unity's ExtractStackTrace
        /// returns.
        /// </summary>
        public static string ExtractStackTrace() { return new StackTrace(1, true).ToString(); }
    }
}
