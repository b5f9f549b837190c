namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// The crash reporting service; it only needs to be started.
    /// </summary>
    public interface CrashReport : Provider {
    }
}
