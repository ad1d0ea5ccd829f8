// Stand-in for the Fabric Answers analytics kit: each event is printed on one line instead of sent.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Answers
{
    /// <summary>
    /// Each method builds one Debug.Log line from the event name, every non-null named field and
    /// the custom attributes, whereas the real kit sends the event to its service.
    /// </summary>
    public static class Answers
    {
        private static void Log(string eventName, string fields, Dictionary<string, object> customAttributes)
        {
            Debug.Log("Answers: " + eventName + fields + UnityEngine.Analytics.Analytics.Describe(customAttributes));
        }

        private static string Field(string key, object value)
        {
            return value == null ? "" : UnityEngine.Analytics.Analytics.Describe(new[] { new KeyValuePair<string, object>(key, value) });
        }

        public static void LogShare(string method = null, string contentName = null, string contentType = null, string contentId = null, Dictionary<string, object> customAttributes = null)
        {
            Log("Share", Field("method", method) + Field("contentName", contentName) + Field("contentType", contentType) + Field("contentId", contentId), customAttributes);
        }

        public static void LogLevelStart(string level = null, Dictionary<string, object> customAttributes = null)
        {
            Log("LevelStart", Field("level", level), customAttributes);
        }

        public static void LogLevelEnd(string level = null, double? score = null, bool? success = null, Dictionary<string, object> customAttributes = null)
        {
            Log("LevelEnd", Field("level", level) + Field("score", score) + Field("success", success), customAttributes);
        }
    }
}
