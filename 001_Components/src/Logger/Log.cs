using Components.Framework;
using UnityEngine;

namespace Components.Logger
{
    /// <summary>
    /// Info, warning and error messages, written by the architecture's ConsoleLog (none before it
    /// is registered).
    /// </summary>
    public static class Log
    {
        public static void I(string message)
        {
            Write(LogType.Log, message);
        }

        public static void I(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void W(string message)
        {
            Write(LogType.Warning, message);
        }

        public static void E(string message)
        {
            Write(LogType.Error, message);
        }

        private static void Write(LogType type, string message)
        {
            ApplicationContext.Instance.Architecture?.GetSystem<ConsoleLog>()?.Write(type, message);
        }
    }
}
