// Stand-in for Unity's engine part UnityEngine.Debug (engine not available here), written for this project:
// messages go to Engine.Log, never to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        const int MaxLog = 4_000_000;
        /// <summary>
        /// This is always true here, whereas Unity gives false in a player built without the
        /// development option.
        /// </summary>
        public static bool isDebugBuild => true;

        static void Write(string kind, object message)
        {
            var log = Engine.Log;
            if (log.Length > MaxLog) log.Remove(0, log.Length / 2);
            log.Append('[').Append(kind).Append("] ").Append(message?.ToString() ?? "Null").Append('\n');
        }

        public static void Log(object message) => Write("Log", message);
        /// <summary>
        /// The context object is dropped here; Unity keeps it to link the console entry to that
        /// object.
        /// </summary>
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning", string.Format(format, args));
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception", exception);
        public static void LogException(Exception exception, Object context) =>
            Write("Exception", Object.IsNull(context) ? exception.ToString() : $"{exception}\n  (in {context})");
        public static void Assert(bool condition) { if (!condition) Write("Assert", "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assert", message); }

        // Gizmo lines are not drawn (there is no picture); they are accepted and ignored.
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
    }
}
