using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.Analytics {
    /// <summary>
    /// Tracks revenue and named events with optional data.
    /// </summary>
    public interface Analytics : Provider {
        void TrackRevenue(int amount);
        void TrackEvent(string eventName, Dictionary<string, string> eventData = null);
    }
}
