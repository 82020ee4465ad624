// Stand-in for Firebase Analytics (Firebase.Analytics): events and user properties are kept and written to the log.
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static List<string> loggedEvents = new List<string>();
        public static Dictionary<string, string> userProperties = new Dictionary<string, string>();

        public static void LogEvent(string name)
        {
            loggedEvents.Add(name);
            Debug.Log("Analytics event: " + name);
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            // Only the name is kept; the parameter only reaches the log, and nothing is sent.
            loggedEvents.Add(name);
            Debug.Log("Analytics event: " + name + " " + parameterName + "=" + parameterValue);
        }

        public static void SetUserProperty(string name, string property)
        {
            userProperties[name] = property;
            Debug.Log("Analytics user property: " + name + "=" + property);
        }
    }
}
