namespace Assets.Scripts.Framework.Services.Advertising
{
    /// <summary>
    /// MoPub ad units. MoPubAdapter preloads every unit whose name contains "interstitial".
    /// </summary>
    public enum MoPubAdUnits
    {
        BANNER,
        INTERSTITIAL
    }
}
