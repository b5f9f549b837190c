/*
 * Tracks whether a challenge is in progress and the user's best challenge score. The score is
 * loaded from the database in Start and saved whenever SetScore raises it. Listeners receive the
 * score when they register and again after each raise. Dispatch goes over a copy of the list, so a
 * listener may add or remove listeners while it is being called.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;
using System;

/// <summary>
/// Handles challenge functionality
/// </summary>
class ChallengeProvider : Challenge, Provider {

    private bool isInChallenge = false;

    private int challengeScore = 0;
    private readonly string CHALLENGE_SCORE_KEY = "UserChallengeScore";

    List<Action<int>> scoreListeners = new List<Action<int>>();

    public ChallengeProvider() {}

    public void Awake() {
    }

    public void Start() {
        // Gives 0 when no score has been saved.
        challengeScore = ServiceLocator.GetDB().GetInt(CHALLENGE_SCORE_KEY, 0);
    }

    public void Destroy() {
        scoreListeners.Clear();
    }

    public int GetChallengeSeed() {
        return 0;
    }

    public int GetScore() {
        return challengeScore;
    }

    public void SetScore(int value) {
        // Only a higher score is kept. With 120 stored, SetScore(90) does nothing, while
        // SetScore(150) saves 150 and notifies listeners.
        if (value > challengeScore) {
            challengeScore = value;
            ServiceLocator.GetDB().SetInt(CHALLENGE_SCORE_KEY, value, false);
            DispatchScoreUpdate();
        }
    }

    public void SetIsInChallenge(bool value) { isInChallenge = value; }
    public bool IsInChallenge() { return isInChallenge; }

    public void AddScoreListener(Action<int> listener) {
        scoreListeners.Add(listener);
        // Notifies every listener, not only the new one, so existing listeners are called again
        // with an unchanged score.
        DispatchScoreUpdate();
    }

    public void RemoveScoreListener(Action<int> listener) {
        if (scoreListeners.Contains(listener)) {
            scoreListeners.Remove(listener);
        } else {
            // Removing a listener that was never added, or removing it twice, throws.
            throw new Exception("Challenge Service does not contain this score listener");
        }
    }

    private void DispatchScoreUpdate() {
        List<Action<int>> copy = new List<Action<int>>();
        copy.AddRange(scoreListeners);
        for (int i = 0; i < copy.Count; i++) {
            if (copy[i] != null) {
                copy[i].Invoke(challengeScore);
            }
        }
    }

}
