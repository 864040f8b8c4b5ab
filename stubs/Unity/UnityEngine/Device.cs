// Stand-in for UnityEngine's device-side pieces: TouchScreenKeyboard (plain: the native keyboard is
// not drawn; Open shows it, visible keeps the value set), AndroidJavaClass / AndroidJavaObject
// (plain: there is no Java VM; calls do nothing and return empty objects or default values),
// UnityEngine.Device.Screen (the simulated device's screen, the same as UnityEngine.Screen) and
// ISerializationCallbackReceiver (called when Instantiate copies serialized data).
using System;

namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default = 0, NumbersAndPunctuation = 2, NumberPad = 4 }

    public sealed class TouchScreenKeyboard
    {
        /// <summary>Whether the on-screen keyboard is shown: Open shows it; the start or a test may set it (e.g. false as when the user closes it).</summary>
        public static bool visible { get; set; }
        TouchScreenKeyboard() { }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default)
        {
            visible = true;
            return new TouchScreenKeyboard();
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        static T Empty<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default;
        public T Get<T>(string fieldName) => Empty<T>();
        public T GetStatic<T>(string fieldName) => Empty<T>();
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => Empty<T>();
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.Device
{
    public static class Screen
    {
        public static int width => UnityEngine.Screen.width;
        public static int height => UnityEngine.Screen.height;
    }
}
