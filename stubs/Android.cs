// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject, AndroidJNIHelper) and for the
// Java classes that the scripts reach through it: each Java class is the C# class of the same full name,
// and its members are called by name. The activity itself is the host's: UnityPlayer.currentActivity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly object instance;
        readonly Type type;

        public AndroidJavaObject(string className, params object[] args) : this(JavaClass(className), null) { instance = Activator.CreateInstance(type, args); }
        internal AndroidJavaObject(Type type, object instance) { this.type = type; this.instance = instance; }

        internal static Type JavaClass(string className) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).First(t => t != null);

        static object Unwrap(object arg) => arg is AndroidJavaObject o ? o.instance : arg;

        static T Wrap<T>(object value) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)(value == null ? null : new AndroidJavaObject(value.GetType(), value)) : (T)value;

        /// <summary>
        /// Methods are found by name alone, so an overloaded name throws AmbiguousMatchException
        /// here, where Unity picks the Java overload by the arguments' types.
        /// </summary>
        object Invoke(string methodName, object[] args) => type.GetMethod(methodName).Invoke(instance, args.Select(Unwrap).ToArray());

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);
        public T Call<T>(string methodName, params object[] args) => Wrap<T>(Invoke(methodName, args));
        public T CallStatic<T>(string methodName, params object[] args) => Wrap<T>(Invoke(methodName, args));
        public T GetStatic<T>(string fieldName) => Wrap<T>(type.GetField(fieldName).GetValue(null));
        /// <summary>
        /// This stub pins the C# instance in a GCHandle instead of returning a JNI reference as
        /// Unity does. ConvertFromJNIArray reads the handle back and frees it, so each pointer
        /// converts once.
        /// </summary>
        public IntPtr GetRawObject() => GCHandle.ToIntPtr(GCHandle.Alloc(instance));
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(JavaClass(className), null) { }
    }

    public static class AndroidJNIHelper
    {
        public static T ConvertFromJNIArray<T>(IntPtr array)
        {
            var handle = GCHandle.FromIntPtr(array);
            var value = (T)handle.Target;
            handle.Free();
            return value;
        }
    }
}

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static object currentActivity; // set by the host

        public static void UnitySendMessage(string gameObjectName, string methodName, string message) =>
            UnityEngine.GameObject.Find(gameObjectName).SendMessage(methodName, message);
    }
}

namespace android.content
{
    public class Intent
    {
        public const string ACTION_SEND = "android.intent.action.SEND";
        public const string EXTRA_STREAM = "android.intent.extra.STREAM";
        public const string EXTRA_TEXT = "android.intent.extra.TEXT";
        public const string EXTRA_SUBJECT = "android.intent.extra.SUBJECT";
        public string action, type;
        public readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent setAction(string action) { this.action = action; return this; }
        public Intent putExtra(string name, object value) { extras[name] = value; return this; }
        public Intent setType(string type) { this.type = type; return this; }
        public override string ToString() => $"{action} {type} " + string.Join(" ", extras.Select(e => $"{e.Key}={e.Value}"));
    }
}

namespace android.net
{
    public class Uri
    {
        readonly string uri;
        Uri(string uri) { this.uri = uri; }
        public static Uri parse(string uriString) => new Uri(uriString);
        public override string ToString() => uri;
    }
}
