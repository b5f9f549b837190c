namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// The challenge service. Nothing reaches it through ServiceLocator yet.
    /// </summary>
    public interface Challenge : Provider {
    }
}
