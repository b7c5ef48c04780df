// Stand-in of the Unity engine: Debug (writes to the console and to EngineHost.Log).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("[Log] ", message);
        }

        /// <summary>
        /// The context argument is ignored in this stub, here and in the LogErrorFormat overload
        /// that takes one; in Unity it picks the object to highlight when the message is selected
        /// in the Editor console.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write("[Log] ", message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write("[Log] ", string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write("[Warning] ", message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write("[Warning] ", string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write("[Error] ", message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write("[Error] ", string.Format(format, args));
        }

        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
            Write("[Error] ", string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            string line = "[Exception] " + exception.GetType().Name + ": " + exception.Message;
            EngineHost.Log.Add(line);
            Console.Out.WriteLine(line);
            Console.Out.WriteLine(exception.StackTrace);
        }

        private static void Write(string prefix, object message)
        {
            string line = prefix + (message == null ? "Null" : message.ToString());
            EngineHost.Log.Add(line);
            Console.Out.WriteLine(line);
        }
    }
}
