/*
 * Forwards messages to Unity's console. Write turns both the message type and the configured level
 * into ranks through Severity, drops messages ranked below the level, and then picks the Debug
 * call by type, adding the prefix in front.
 */
using Components.Framework;
using UnityEngine;

namespace Components.Logger
{
    /// <summary>
    /// The log system: writes prefix + message through UnityEngine.Debug for messages at or above
    /// its level (Log, then Warning, then Error).
    /// </summary>
    public class ConsoleLog : BaseSystem
    {
        private readonly string m_prefix;
        private readonly LogType m_level;

        public ConsoleLog(string prefix, LogType level)
        {
            m_prefix = prefix;
            m_level = level;
        }

        public void Write(LogType type, string message)
        {
            // With the level set to Warning (rank 1), Log (0) is dropped while Warning (1) and
            // Error (2) pass.
            if (Severity(type) < Severity(m_level))
            {
                return;
            }
            switch (type)
            {
                case LogType.Log:
                    Debug.Log(m_prefix + message);
                    break;
                case LogType.Warning:
                    Debug.LogWarning(m_prefix + message);
                    break;
                // Error, Assert and Exception all go to LogError.
                default:
                    Debug.LogError(m_prefix + message);
                    break;
            }
        }

        private static int Severity(LogType type)
        {
            switch (type)
            {
                case LogType.Log:
                    return 0;
                case LogType.Warning:
                    return 1;
                // Assert and Exception rank with Error, so a level of Assert or Exception filters
                // the same way Error does.
                default:
                    return 2;
            }
        }
    }
}
