// Stand-in for the Facebook SDK (Facebook.Unity): app events are kept and written to the log.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static List<string> loggedEvents = new List<string>();

        public static void LogAppEvent(string logEvent)
        {
            loggedEvents.Add(logEvent);
            Debug.Log("Facebook event: " + logEvent);
        }
    }
}
