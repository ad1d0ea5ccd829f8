// Stand-in for Unity's platform services: analytics events (printed, not sent), the social platform
// score and user interfaces, and the Android Java bridge (on Android a toast is printed).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics: " + customEventName + Describe(eventData));
            return AnalyticsResult.Ok;
        }

        // " key=value key=value ..." with numbers in invariant form; empty for no attributes.
        internal static string Describe(IEnumerable<KeyValuePair<string, object>> attributes)
        {
            if (attributes == null) return "";
            return string.Concat(attributes.Select(a => " " + a.Key + "=" + Convert.ToString(a.Value, CultureInfo.InvariantCulture)));
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
    }

    public interface IScore
    {
        string leaderboardID { get; set; }
        long value { get; set; }
        DateTime date { get; }
        string formattedValue { get; }
        string userID { get; }
        int rank { get; }
        void ReportScore(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    // A Java object by class name and constructor arguments; every call that hands back an object hands
    // back a new stand-in made from the call's arguments, so the Toast from makeText keeps its text.
    // runOnUiThread runs its runnable at once.
    public class AndroidJavaObject
    {
        private readonly string mClassName;
        private readonly object[] mArgs;

        public AndroidJavaObject(string className, params object[] args)
        {
            mClassName = className;
            mArgs = args ?? new object[0];
        }

        private T Make<T>(string member, object[] args)
        {
            if (typeof(T) != typeof(AndroidJavaObject)) return default(T);
            return (T)(object)new AndroidJavaObject(member == "makeText" ? mClassName : mClassName + "." + member, args);
        }

        public T GetStatic<T>(string fieldName) { return Make<T>(fieldName, null); }
        public T Call<T>(string methodName, params object[] args) { return Make<T>(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Make<T>(methodName, args); }

        public void Call(string methodName, params object[] args)
        {
            if (methodName == "runOnUiThread") ((AndroidJavaRunnable)args[0])();
            if (methodName != "show" || mClassName != "android.widget.Toast") return;
            foreach (object arg in mArgs)
            {
                string text = arg as string ?? (arg is AndroidJavaObject o && o.mClassName == "java.lang.String" && o.mArgs.Length > 0 ? o.mArgs[0] as string : null);
                if (text != null)
                {
                    Debug.Log("Toast: " + text);
                    return;
                }
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
