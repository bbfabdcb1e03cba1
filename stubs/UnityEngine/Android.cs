// Stand-in of the Unity engine's Android bridge (UnityEngine): a Java class name finds the stand-in
// type of that full name in stubs/, whose static members are reached by reflection.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly Type m_Type;
        internal readonly object m_Instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_Type = FindClass(className);
            m_Instance = Activator.CreateInstance(m_Type, args);
        }

        internal AndroidJavaObject(Type type, object instance)
        {
            m_Type = type;
            m_Instance = instance;
        }

        /// <summary>
        /// A class that is not found raises a plain Exception here, where Unity raises
        /// AndroidJavaException.
        /// </summary>
        internal static Type FindClass(string className) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null)
            ?? throw new Exception("java.lang.ClassNotFoundException: " + className);

        /// <summary>
        /// Java objects are handed on unwrapped, proxies as they are.
        /// </summary>
        public void CallStatic(string methodName, params object[] args)
        {
            var method = m_Type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length)
                ?? throw new Exception("java.lang.NoSuchMethodError: " + methodName);
            Invoke(method, null, args.Select(a => a is AndroidJavaObject o ? o.m_Instance : a).ToArray());
        }

        internal static object Invoke(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity's Dispose releases the reference it holds to
        /// the Java object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className), null) { }

        public T GetStatic<T>(string fieldName)
        {
            object value = m_Type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static)?.GetValue(null)
                ?? m_Type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
            if (typeof(T) == typeof(AndroidJavaObject) && value != null && !(value is AndroidJavaObject))
            {
                value = new AndroidJavaObject(value.GetType(), value);
            }
            return (T)value;
        }
    }

    public class AndroidJavaProxy
    {
        /// <summary>
        /// The interface name is ignored here, while Unity looks up that Java interface when the
        /// proxy is made.
        /// </summary>
        public AndroidJavaProxy(string javaInterface)
        {
        }

        /// <summary>
        /// Java calls the interface method: the proxy's public method of that name runs.
        /// </summary>
        public virtual object Invoke(string methodName, object[] args)
        {
            var method = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length)
                ?? throw new Exception("No such proxy method: " + methodName);
            return AndroidJavaObject.Invoke(method, this, args);
        }
    }
}
