// Stand-in for UnityEngine's Debug: logging to the console and the driver's log, raising logMessageReceived.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Settable here, while Unity's Debug.isDebugBuild is read-only.
        /// </summary>
        public static bool isDebugBuild { get; set; }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        /// <summary>
        /// This and the other context overloads ignore the context argument, which Unity uses to
        /// select the object when the console entry is clicked.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        /// <summary>
        /// Every DrawLine and DrawRay overload does nothing here, while Unity draws these lines in
        /// the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest = true)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        [ThreadStatic]
        static bool s_InCallback;

        static void Write(LogType type, object message)
        {
            string text;
            string stack = "";
            Exception ex = message as Exception;
            if (ex != null)
            {
                text = ex.GetType().FullName + ": " + ex.Message;
                stack = ex.StackTrace ?? "";
            }
            else
            {
                text = message == null ? "Null" : message.ToString();
            }
            string line = type == LogType.Log ? text : type + ": " + text;
            StandIn.Driver.AddLog(ex != null ? line + Environment.NewLine + stack : line);
            if (StandIn.Driver.EchoLog)
            {
                Console.Out.WriteLine(ex != null ? line + Environment.NewLine + stack : line);
            }
            if (s_InCallback)
            {
                return;
            }
            s_InCallback = true;
            try
            {
                Application.RaiseLog(text, stack, type);
            }
            catch (Exception e)
            {
                StandIn.Driver.AddLog("Exception: " + e);
            }
            finally
            {
                s_InCallback = false;
            }
        }
    }
}
