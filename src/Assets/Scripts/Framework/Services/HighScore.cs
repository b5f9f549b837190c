using System;

namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// The best score so far. Listeners are called with the new high score when it rises.
    /// </summary>
    public interface HighScore : Provider {
        long GetHighScore();
        void NewScore(long score);
        void AddListener(Action<long> listener);
        void RemoveListener(Action<long> listener);
    }
}
