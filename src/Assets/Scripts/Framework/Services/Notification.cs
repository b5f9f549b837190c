namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// Local notifications; the player may turn them off.
    /// </summary>
    public interface Notification : Provider {
        bool isEnabled { get; set; }
        void RegisterNotificationService();
    }
}
