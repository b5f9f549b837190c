namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// Key-value storage that outlives the app. A set is kept in memory until Flush, unless it
    /// saves instantly.
    /// </summary>
    public interface DB : Provider {
        int GetInt(string key, int defaultValue = 0);
        void SetInt(string key, int value, bool saveInstantly);
        bool GetBool(string key, bool defaultValue = false);
        void SetBool(string key, bool value, bool saveInstantly);
        string GetString(string key, string defaultValue = "");
        void SetString(string key, string value, bool saveInstantly);
        bool HasKey(string key);
        void Flush();
    }
}
