using Assets.Scripts.Framework.Services;

/// <summary>
/// Binds each scene's services into MergedServiceProvider and removes them when the scene ends.
/// </summary>
public static class MergedConfig
{
    /// <summary>
    /// Nothing in the menu scene reads MergedServiceProvider.
    /// </summary>
    public static void InitializeMenu()
    {
    }

    public static void DestroyMenu()
    {
    }

    public static void InitializeGame()
    {
        MergedServiceProvider.Bind<MessageBus>(new MessageBus());
        MergedServiceProvider.Bind<IScoreManager>(new ScoreManager());
        MergedServiceProvider.Bind<IBlockAnimationManager>(new BlockAnimationManager());
        MergedServiceProvider.StartServices();
    }

    public static void DestroyGame()
    {
        MergedServiceProvider.UnBind<IBlockAnimationManager>();
        MergedServiceProvider.UnBind<IScoreManager>();
        MergedServiceProvider.UnBind<MessageBus>();
        MergedServiceProvider.Destroy();
    }
}
