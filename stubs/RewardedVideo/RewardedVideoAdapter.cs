// Stands in for the rewarded-video ad network behind the game's VideoAD service: a video is always
// available and plays to its end at once. Compiled into the game's assembly.
using System;

namespace Assets.Scripts.Framework.Services.Advertising
{
    /// <summary>
    /// VideoAD service over the stand-in network.
    /// </summary>
    public class RewardedVideoAdapter : VideoAD
    {
        public bool isAvailable
        {
            get { return true; }
        }

        public event EventHandler OnAdEnd;
        public event EventHandler OnAdClosed;

        public void Awake() {}

        public void Start() {}

        public void Destroy() {}

        public void PlayAD(Action onSuccess, Action onFail)
        {
            Console.WriteLine("[phone] rewarded video plays");
            if (OnAdEnd != null)
            {
                OnAdEnd(this, EventArgs.Empty);
            }
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
            onSuccess();
        }
    }
}
