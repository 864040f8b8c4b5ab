// Stand-in for UnityEngine's device-side pieces: TouchScreenKeyboard (the native keyboard is not
// drawn; Open shows it, visible keeps the value set, and while shown it covers the bottom of the
// screen, area), AndroidJavaClass / AndroidJavaObject (there is no Java VM; calls return empty
// objects or default values, except what the app reads of the keyboard: a view's
// getWindowVisibleDisplayFrame fills an android.graphics.Rect with the screen less the keyboard,
// whose height() it answers), UnityEngine.Device.Screen (the simulated device's screen, the same
// as UnityEngine.Screen) and ISerializationCallbackReceiver (called when Instantiate copies
// serialized data).
using System;

namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default = 0, NumbersAndPunctuation = 2, NumberPad = 4 }

    public sealed class TouchScreenKeyboard
    {
        /// <summary>Whether the on-screen keyboard is shown: Open shows it; the start or a test may set it (e.g. false as when the user closes it).</summary>
        public static bool visible { get; set; }
        /// <summary>The part of the screen the shown keyboard covers, in pixels: the bottom 40 %, as a phone's.</summary>
        public static Rect area => visible ? new Rect(0, 0, Screen.width, Mathf.Round(Screen.height * 0.4f)) : new Rect();
        TouchScreenKeyboard() { }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default)
        {
            visible = true;
            return new TouchScreenKeyboard();
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        int m_Height;
        public AndroidJavaObject(string className, params object[] args) { }
        static T Empty<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default;
        public T Get<T>(string fieldName) => Empty<T>();
        public T GetStatic<T>(string fieldName) => Empty<T>();
        public void Call(string methodName, params object[] args)
        {
            if (methodName == "getWindowVisibleDisplayFrame" && args.Length == 1 && args[0] is AndroidJavaObject rect)
                rect.m_Height = Screen.height - (int)TouchScreenKeyboard.area.height;
        }
        public T Call<T>(string methodName, params object[] args) => methodName == "height" && typeof(T) == typeof(int) ? (T)(object)m_Height : Empty<T>();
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
