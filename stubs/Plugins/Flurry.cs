// Stand-in for the Flurry analytics plug-in (KHD): records the session and the events it is given.
using System.Collections.Generic;
using UnityEngine;

namespace KHD
{
    public class FlurryAnalytics
    {
        public static FlurryAnalytics Instance { get; } = new FlurryAnalytics();

        public bool replicateDataToUnityAnalytics { get; set; }

        /// <summary>
        /// Ignores its keys and flag and contacts no server, unlike the plug-in, which starts a
        /// Flurry session.
        /// </summary>
        public void StartSession(string iOSApiKey, string androidApiKey, bool sendErrorsToFlurry)
        {
            Engine.Record("flurry", "session started");
        }

        public void LogEvent(string eventName, bool isTimed)
        {
            Engine.Record("flurry", eventName);
        }

        public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed)
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> pair in parameters)
                pairs.Add(pair.Key + "=" + pair.Value);
            Engine.Record("flurry", eventName + " {" + string.Join(", ", pairs) + "}");
        }
    }
}
