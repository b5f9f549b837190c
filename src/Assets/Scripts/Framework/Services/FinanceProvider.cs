/*
 * Keeps the coin balance in the DB service under one key rather than in a field, so each read goes
 * through ServiceLocator and each change is written at once and then reported to the listeners.
 * Reward and Purchase both change the balance through SetBalance, and Purchase checks the balance
 * before taking anything. ServiceLocator must hold a DB before any balance call.
 */
using System;
using System.Collections.Generic;
using com.brataren.tentenworld.finance.transactions;

namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// Coins kept in the DB, saved at each change.
    /// </summary>
    public class FinanceProvider : Finance {

        private const string COINS_KEY = "coins";

        /// <summary>
        /// SetBalance calls these in the order they were added, and Destroy empties the list. A
        /// listener added twice is called twice.
        /// </summary>
        private readonly List<Action<int>> _listeners = new List<Action<int>>();

        public void Awake() {}

        public void Start() {}

        public void Destroy() {
            _listeners.Clear();
        }

        public int GetBalance() {
            return ServiceLocator.GetDB().GetInt(COINS_KEY, 0);
        }

        public bool HasBalanceFor(int cost) {
            // A cost equal to the balance passes: with a balance of 100 and a cost of 100 this
            // gives true, and Purchase leaves 0.
            return GetBalance() >= cost;
        }

        public void Reward(Reason reason, int amount) {
            SetBalance(GetBalance() + amount);
        }

        /// <summary>
        /// Takes the cost and completes when the balance covers it; otherwise fails and takes
        /// nothing.
        /// </summary>
        public void Purchase(Item item, int cost, Action onPurchaseCompleted, Action onPurchaseFailed) {
            if (!HasBalanceFor(cost)) {
                if (onPurchaseFailed != null) {
                    onPurchaseFailed();
                }
                return;
            }
            SetBalance(GetBalance() - cost);
            if (onPurchaseCompleted != null) {
                onPurchaseCompleted();
            }
        }

        public void AddBalanceUpdateListener(Action<int> listener) {
            _listeners.Add(listener);
        }

        public void RemoveBalanceUpdateListener(Action<int> listener) {
            _listeners.Remove(listener);
        }

        private void SetBalance(int balance) {
            ServiceLocator.GetDB().SetInt(COINS_KEY, balance, true);
            // A copy, so a listener may remove itself.
            foreach (Action<int> listener in new List<Action<int>>(_listeners)) {
                listener(balance);
            }
        }
    }
}
