// Stand-in for UnityEngine's AndroidJavaClass and AndroidJavaProxy (Unity's Java bridge, not available here):
// a Java class is the C# type of the same full name among the loaded assemblies (the host stand-ins in
// stubs/Android), CallStatic calls its static method by name, and the Java side calls a proxy back by name.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaClass : IDisposable
    {
        private readonly Type m_Class;

        public AndroidJavaClass(string className)
        {
            m_Class = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null)
                      ?? throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            var method = m_Class.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            method.Invoke(null, args);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
        }

        /// <summary>What the Java side calls: the proxy's method of that name.</summary>
        public virtual object Invoke(string methodName, object[] args)
        {
            return GetType().GetMethod(methodName)?.Invoke(this, args);
        }
    }
}
