namespace Assets.Scripts.Framework.Services.Advertising
{
    /// <summary>
    /// The ad events MoPubAdapter passes to its listeners.
    /// </summary>
    public enum AdEvent
    {
        BANNER_SHOWN,
        BANNER_FAILED,
        BANNER_DISMISSED,
        INTERSTITIAL_LOADED,
        INTERSTITIAL_FAILED,
        INTERSTITIAL_SHOWN,
        INTERSTITIAL_DISMISSED
    }
}
