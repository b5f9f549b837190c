using System;
using com.brataren.tentenworld.finance.transactions;

namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// The player's coins. Balance listeners are called with the new balance on each change.
    /// </summary>
    public interface Finance : Provider {
        int GetBalance();
        bool HasBalanceFor(int cost);
        void Reward(Reason reason, int amount);
        void Purchase(Item item, int cost, Action onPurchaseCompleted, Action onPurchaseFailed);
        void AddBalanceUpdateListener(Action<int> listener);
        void RemoveBalanceUpdateListener(Action<int> listener);
    }
}
