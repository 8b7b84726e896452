// Stand-in for Unity's UnityEngine.Debug, ILogger, ILogHandler, Logger and LogType: logs go through the handler to stdout and Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        bool IsLogTypeAllowed(LogType logType);
        void Log(LogType logType, object message);
        void Log(LogType logType, object message, Object context);
        void Log(LogType logType, string tag, object message);
        void Log(LogType logType, string tag, object message, Object context);
        void Log(object message);
        void Log(string tag, object message);
        void Log(string tag, object message, Object context);
        void LogWarning(string tag, object message);
        void LogWarning(string tag, object message, Object context);
        void LogError(string tag, object message);
        void LogError(string tag, object message, Object context);
        void LogFormat(LogType logType, string format, params object[] args);
        void LogException(Exception exception);
    }

    public class Logger : ILogger
    {
        public Logger(ILogHandler logHandler)
        {
            this.logHandler = logHandler;
            logEnabled = true;
            filterLogType = LogType.Log;
        }

        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; }
        public LogType filterLogType { get; set; }

        public bool IsLogTypeAllowed(LogType logType)
        {
            // With filterLogType set to Exception, this stub lets every type through because
            // Exception sorts last. Unity's Logger allows only exceptions in that case.
            return logEnabled && (logType == LogType.Exception || logType <= filterLogType);
        }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public void Log(LogType logType, object message) { Log(logType, null, message, null); }
        public void Log(LogType logType, object message, Object context) { Log(logType, null, message, context); }
        public void Log(LogType logType, string tag, object message) { Log(logType, tag, message, null); }

        public void Log(LogType logType, string tag, object message, Object context)
        {
            if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, "{0}", tag == null ? Text(message) : tag + ": " + Text(message));
        }

        public void Log(object message) { Log(LogType.Log, null, message, null); }
        public void Log(string tag, object message) { Log(LogType.Log, tag, message, null); }
        public void Log(string tag, object message, Object context) { Log(LogType.Log, tag, message, context); }
        public void LogWarning(string tag, object message) { Log(LogType.Warning, tag, message, null); }
        public void LogWarning(string tag, object message, Object context) { Log(LogType.Warning, tag, message, context); }
        public void LogError(string tag, object message) { Log(LogType.Error, tag, message, null); }
        public void LogError(string tag, object message, Object context) { Log(LogType.Error, tag, message, context); }
        public void LogFormat(LogType logType, string format, params object[] args) { LogFormat(logType, null, format, args); }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, format, args);
        }

        public void LogException(Exception exception) { LogException(exception, null); }

        public void LogException(Exception exception, Object context)
        {
            if (logEnabled) logHandler.LogException(exception, context);
        }
    }

    public static class Debug
    {
        /// <summary>The player's own handler: the console, then Application.logMessageReceived.</summary>
        private sealed class ConsoleHandler : ILogHandler
        {
            public void LogFormat(LogType logType, Object context, string format, params object[] args)
            {
                var text = string.Format(format, args);
                Console.WriteLine(logType == LogType.Log ? text : logType + ": " + text);
                Application.RaiseLog(text, Environment.StackTrace, logType);
            }

            public void LogException(Exception exception, Object context)
            {
                Console.WriteLine("Exception: " + exception);
                Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
            }
        }

        public static ILogger unityLogger { get; } = new Logger(new ConsoleHandler());

        [Obsolete("Debug.logger is obsolete. Please use Debug.unityLogger instead")]
        public static ILogger logger { get { return unityLogger; } }

        /// <summary>The stand-in's own, test-only: report a development build (off by default, cleared by EngineLoop.Reset).</summary>
        public static bool TestDevelopmentBuild;

        /// <summary>A release build, unless a test says otherwise.</summary>
        public static bool isDebugBuild { get { return TestDevelopmentBuild; } }

        /// <summary>
        /// Only the context-free overloads exist here. Unity's Debug also offers context arguments,
        /// LogFormat, Assert and drawing helpers, which this stub lacks.
        /// </summary>
        public static void Log(object message) { unityLogger.Log(LogType.Log, message); }
        public static void LogWarning(object message) { unityLogger.Log(LogType.Warning, message); }
        public static void LogError(object message) { unityLogger.Log(LogType.Error, message); }
        public static void LogException(Exception exception) { unityLogger.LogException(exception); }
    }
}
