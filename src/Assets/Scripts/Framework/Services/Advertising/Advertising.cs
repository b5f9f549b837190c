/*
 * Extends Provider, so banners follow the awake, start and destroy lifetime.
 */
namespace Assets.Scripts.Framework.Services.Advertising
{
    /// <summary>
    /// Banner ads.
    /// </summary>
    public interface Advertising : Provider
    {
        void ShowBanner();
        void HideBanner();
    }
}
