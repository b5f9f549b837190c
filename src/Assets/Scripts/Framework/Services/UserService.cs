namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// Identifies the player and the device.
    /// </summary>
    public interface UserService : Provider {
        string GetUserID();
        string GetIDFA();
    }
}
