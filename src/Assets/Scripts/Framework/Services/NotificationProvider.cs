using UnityEngine;

namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// Local notifications. There is no phone here, so registering only records and logs it.
    /// </summary>
    public class NotificationProvider : Notification {

        private const string ENABLED_KEY = "notifications_enabled";

        public bool isRegistered { get; private set; }

        /// <summary>
        /// On by default; saved at each change.
        /// </summary>
        public bool isEnabled {
            get { return ServiceLocator.GetDB().GetBool(ENABLED_KEY, true); }
            set { ServiceLocator.GetDB().SetBool(ENABLED_KEY, value, true); }
        }

        public void Awake() {}

        public void Start() {}

        public void Destroy() {}

        public void RegisterNotificationService() {
            if (isRegistered) {
                return;
            }
            isRegistered = true;
            Debug.Log("[Notification] Registered for local notifications");
        }
    }
}
