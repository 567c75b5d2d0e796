// Stand-in for UnityEngine (plain stand-in of the engine): the Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy, AndroidJavaRunnable, AndroidJavaException, AndroidJNIHelper). Off Android nothing happens: calls return default values.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public sealed class AndroidJavaException : Exception
    {
    }

    /// <summary>A Java object reference. There is no Java VM here: calls do nothing and return default(T).</summary>
    public class AndroidJavaObject : IDisposable
    {
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public T Get<T>(string fieldName) { return default(T); }
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
    }

    /// <summary>Implements a Java interface in C#; no Java side calls it here.</summary>
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
    }

    public static class AndroidJNIHelper
    {
        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array) { return default(ArrayType); }
    }
}
