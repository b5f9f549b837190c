/*
 * Connects the Analytics service to the GramAnalytics library. Start builds a configuration and
 * initialises the library, and the tracking methods pass their arguments straight to it.
 */
using UnityEngine;
using System.Collections.Generic;
using GramAnalytics;
using Assets.Scripts.Framework.Services.Analytics;

namespace Assets.Scripts.Framework.Services.Analytics.Implementations.GramAnalytics {
    public class GramAnalyticsAdapter : Analytics, Provider {

        private const string APPLICATION_IDENTIFIER = "YOUR_APPLICATION_ID";

        public GramAnalyticsAdapter() {}

        public void Awake() {}

        public void Start() {

            // The user ID and IDFA are read from the user service at Start, so that service must
            // already be available. goldBalance is given as a function rather than a value, so the
            // finance balance is read whenever the library calls it, not fixed at Start.
            GAConfig config = new GAConfig()
                .SetApplicationId(APPLICATION_IDENTIFIER)
                .SetApplicationVersion(AppSettings.version)
                .SetMode(global::GramAnalytics.Mode.PROD)
                .SetUserId(ServiceLocator.GetUserService().GetUserID())
                .SetIDFA(ServiceLocator.GetUserService().GetIDFA())
                .AddToPayload("goldBalance", () => { return ServiceLocator.GetFinance().GetBalance().ToString(); });

            GA.Init(config);
        }

        public void Destroy() {}

        public void TrackRevenue(int amount) {
            GA.TrackRevenue(amount, null);
        }

        public void TrackEvent(string eventName, Dictionary<string, string> eventData = null) {
            GA.TrackEvent(eventName, eventData);
        }

    }
}
