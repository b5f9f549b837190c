// Stands in for the GramAnalytics SDK: it keeps the config and, instead of sending, logs each event
// with its data and the payload values read at that moment, and keeps the lines in GA.sent.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GramAnalytics
{
    /// <summary>
    /// Which backend the SDK reports to.
    /// </summary>
    public enum Mode
    {
        PROD
    }

    /// <summary>
    /// SDK settings; setters chain. Payload entries are read again for every event.
    /// </summary>
    public class GAConfig
    {
        public string applicationId { get; private set; }
        public string applicationVersion { get; private set; }
        public Mode mode { get; private set; }
        public string userId { get; private set; }
        public string idfa { get; private set; }
        internal readonly Dictionary<string, Func<string>> payload = new Dictionary<string, Func<string>>();

        public GAConfig SetApplicationId(string id) { applicationId = id; return this; }
        public GAConfig SetApplicationVersion(string version) { applicationVersion = version; return this; }
        public GAConfig SetMode(Mode value) { mode = value; return this; }
        public GAConfig SetUserId(string id) { userId = id; return this; }
        public GAConfig SetIDFA(string id) { idfa = id; return this; }

        public GAConfig AddToPayload(string key, Func<string> value)
        {
            payload[key] = value;
            return this;
        }
    }

    /// <summary>
    /// The SDK's entry points.
    /// </summary>
    public static class GA
    {
        /// <summary>
        /// Every event and revenue line tracked, in order.
        /// </summary>
        public static readonly List<string> sent = new List<string>();

        public static GAConfig config { get; private set; }

        public static void Init(GAConfig gaConfig)
        {
            config = gaConfig;
            Debug.Log("[GA] init " + gaConfig.applicationId + " v" + gaConfig.applicationVersion + " " + gaConfig.mode + " user " + gaConfig.userId);
        }

        public static void TrackEvent(string eventName, Dictionary<string, string> eventData)
        {
            Send("event " + eventName + " " + Format(eventData));
        }

        public static void TrackRevenue(int amount, Dictionary<string, string> eventData)
        {
            Send("revenue " + amount + " " + Format(eventData));
        }

        private static void Send(string line)
        {
            Dictionary<string, string> payload = config == null ? null : config.payload.ToDictionary(p => p.Key, p => p.Value());
            line += " payload " + Format(payload);
            sent.Add(line);
            Debug.Log("[GA] " + line);
        }

        private static string Format(Dictionary<string, string> data)
        {
            return "{" + (data == null ? "" : string.Join(", ", data.Select(p => p.Key + "=" + p.Value))) + "}";
        }
    }

    /// <summary>
    /// Scene object that tells the SDK of app pauses, including those an interstitial causes.
    /// </summary>
    public class SceneAdapter : MonoBehaviour
    {
        void OnApplicationPause(bool isPaused)
        {
            Debug.Log("[GA] session " + (isPaused ? "paused" : "resumed"));
        }
    }
}
