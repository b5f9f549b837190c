namespace Assets.Scripts.Framework.Services.Advertising
{
    /// <summary>
    /// The platforms that have their own ad unit ids.
    /// </summary>
    public enum AdPlatformType
    {
        Android,
        iOS
    }
}
