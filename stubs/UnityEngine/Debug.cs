// Stand-in for UnityEngine.Debug (Unity engine): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    /// <summary>Logging: Log to standard output, warnings and errors to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        /// <summary>
        /// The context object is ignored here; Unity uses it to link the message to that object in
        /// the Console.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogFormat(Object context, string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            // Unity's LogWarning adds no "Warning: " prefix to the message text; this stub adds
            // it.
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }

    }
}
