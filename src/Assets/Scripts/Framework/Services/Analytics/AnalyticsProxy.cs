/*
 * Presents a list of analytics implementations as one Analytics provider. Each lifecycle and
 * tracking call is passed on to every implementation in list order, with the same arguments. The
 * proxy keeps no state beyond the list. An exception from one implementation ends the loop, so
 * implementations later in the list miss that call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.Analytics {
    class AnalyticsProxy : Analytics, Provider {

        List<Analytics> implementations;

        public AnalyticsProxy(List<Analytics> implementations) {
            this.implementations = implementations;
        }

        public void Awake() {
            foreach (Analytics implementation in implementations) {
                implementation.Awake();
            }
        }

        public void Start() {
            foreach (Analytics implementation in implementations) {
                implementation.Start();
            }
        }

        public void Destroy() {
            foreach(Analytics implementation in implementations) {
                implementation.Destroy();
            }
        }

        public void TrackRevenue(int amount) {
            foreach (Analytics implementation in implementations) {
                implementation.TrackRevenue(amount);
            }
        }

        /// <summary>
        /// A null eventData is passed on unchanged, so every implementation in the list receives
        /// the same possibly null payload.
        /// </summary>
        public void TrackEvent(string eventName, Dictionary<string, string> eventData = null) {
            foreach (Analytics implementation in implementations) {
                implementation.TrackEvent(eventName, eventData);
            }
        }
        
    }
}
