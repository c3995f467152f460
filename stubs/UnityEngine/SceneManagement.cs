// Stand-in for UnityEngine.SceneManagement, UnityEngine.Analytics (events recorded) and the
// UnityEngine.UI namespace the game imports but does not use.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public static class SceneManager
    {
        /// <summary>Acts at the end of the frame; a name the host has not registered logs an error and changes nothing.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.RequestScene(sceneName, mode == LoadSceneMode.Additive);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0,
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            List<string> pairs = new List<string>();
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> pair in eventData)
                    pairs.Add(pair.Key + "=" + pair.Value);
            }
            Engine.Record("analytics", customEventName + (pairs.Count > 0 ? " {" + string.Join(", ", pairs) + "}" : string.Empty));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>The game imports this namespace and uses nothing from it.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
