/*
 * Gives anything marked IBelongToArchitecture access to the architecture in
 * ApplicationContext.Instance. The self argument is never read.
 */
using System;
using Tools.Components.Framework;

namespace Components.Framework
{
    /// <summary>
    /// Entities, models and systems reach the current architecture through these.
    /// </summary>
    public static class ArchitectureExtensions
    {
        /// <summary>
        /// This is null until SetArchitecture has run, so SendEvent, RegisterEvent and the
        /// BaseModel and BaseSystem constructors throw NullReferenceException before then.
        /// </summary>
        public static ArchitectureBase GetArchitecture(this IBelongToArchitecture self)
        {
            return ApplicationContext.Instance.Architecture;
        }

        public static void SendEvent<T>(this IBelongToArchitecture self, T e) where T : IEvent
        {
            self.GetArchitecture().SendEvent(e);
        }

        public static IUnRegister RegisterEvent<T>(this IBelongToArchitecture self, Action<T> onEvent) where T : IEvent
        {
            return self.GetArchitecture().RegisterEvent(onEvent);
        }
    }
}
