using System;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// The best score, kept in the DB and saved when it rises.
    /// </summary>
    public class HighScoreProvider : HighScore {

        private const string HIGH_SCORE_KEY = "high_score";

        private readonly List<Action<long>> _listeners = new List<Action<long>>();

        public void Awake() {}

        public void Start() {}

        public void Destroy() {
            _listeners.Clear();
        }

        public long GetHighScore() {
            return ServiceLocator.GetDB().GetInt(HIGH_SCORE_KEY, 0);
        }

        /// <summary>
        /// Keeps the score only when it beats the high score, then tells the listeners.
        /// </summary>
        public void NewScore(long score) {
            if (score <= GetHighScore()) {
                return;
            }
            // Stored as an int, so a score above int.MaxValue is kept as int.MaxValue.
            int stored = (int)Math.Min(score, int.MaxValue);
            ServiceLocator.GetDB().SetInt(HIGH_SCORE_KEY, stored, true);
            foreach (Action<long> listener in new List<Action<long>>(_listeners)) {
                listener(stored);
            }
        }

        public void AddListener(Action<long> listener) {
            _listeners.Add(listener);
        }

        public void RemoveListener(Action<long> listener) {
            _listeners.Remove(listener);
        }
    }
}
