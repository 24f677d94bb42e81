// Engine stand-in: Debug writes to the console and raises Application.logMessageReceived; draw calls do nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// Unity draws this line in the Scene view for the given duration, but this stub ignores
        /// every argument and draws nothing, and DrawRay below does the same.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }

        static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message == null ? "Null" : message is Object o && o == null ? "null" : message.ToString();
            var w = type == LogType.Log ? Console.Out : Console.Error;
            w.WriteLine(type == LogType.Log ? text : type + ": " + text + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
