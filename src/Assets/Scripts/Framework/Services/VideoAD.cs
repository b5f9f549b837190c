/*
 * PlayAD takes separate success and fail callbacks alongside the OnAdEnd and OnAdClosed events.
 */
using System;

namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// Rewarded video ads.
    /// </summary>
    public interface VideoAD : Provider {
        bool isAvailable { get; }
        event EventHandler OnAdEnd;
        event EventHandler OnAdClosed;
        void PlayAD(Action onSuccess, Action onFail);
    }
}
