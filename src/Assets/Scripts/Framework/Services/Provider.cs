namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// A service with a lifetime: all services are awoken, then all are started; Destroy ends it.
    /// </summary>
    public interface Provider {
        void Awake();
        void Start();
        void Destroy();
    }
}
