namespace MenuSystem
{
    /// <summary>
    /// One value for each menu; MenuManager holds one menu per value.
    /// </summary>
    public enum MenuType
    {
        MainMenu,
        InGame,
        GameOver,
        RewardedVideo,
        Pause,
        Store,
        Settings,
        Language,
        AboutUs
    }
}
