/*
 * These tests check the app's services one at a time: finance, high score, settings, the menu
 * manager, banners and interstitials in the ad adapter, the analytics proxy, the challenge score
 * and the A/B group. Most take the live service from ServiceLocator after the base class has
 * started the app. Printed phone output is captured by pointing Console at a StringWriter, then
 * restored in a finally block. Non-public types and private members are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Advertising;
using Assets.Scripts.Framework.Services.Analytics;
using com.brataren.tentenworld.finance.transactions;
using GramAnalytics;
using MenuSystem;
using Xunit;

public class ServiceRuleTests : PhoneTest
{
    [Fact]
    public void FinancePurchasesOnlyWhatTheBalanceCoversAndTellsListeners()
    {
        Finance finance = ServiceLocator.GetFinance();
        List<int> heard = new List<int>();
        Action<int> listener = heard.Add;
        finance.AddBalanceUpdateListener(listener);
        int done = 0, failed = 0;
        Action buy = () => done++, fail = () => failed++;

        finance.Reward(Reason.SCORE_REWARD, 150);
        finance.Purchase(Item.REPLACE_PIECE_BOOSTER, 100, buy, fail);
        // Balance 150 minus 100 leaves 50, and the success callback ran once.
        Assert.Equal(new[] { 1, 0, 50 }, new[] { done, failed, finance.GetBalance() });
        // Not covered: fails, takes nothing, tells no one.
        finance.Purchase(Item.REPLACE_PIECE_BOOSTER, 60, buy, fail);
        // 60 is more than the 50 held, so only the fail callback runs.
        Assert.Equal(new[] { 1, 1, 50 }, new[] { done, failed, finance.GetBalance() });
        // Exactly covered.
        finance.Purchase(Item.REPLACE_PIECE_BOOSTER, 50, buy, fail);
        Assert.Equal(new[] { 2, 1, 0 }, new[] { done, failed, finance.GetBalance() });
        // The listener heard the reward and the two successful purchases, each time with the new
        // balance; the failed purchase sent nothing.
        Assert.Equal(new[] { 150, 50, 0 }, heard);

        finance.RemoveBalanceUpdateListener(listener);
        finance.Reward(Reason.VIDEO_REWARD, 5);
        // The removed listener hears nothing more, though the balance still rises to 5.
        Assert.Equal(3, heard.Count);
        Assert.Equal(5, finance.GetBalance());
    }

    [Fact]
    public void HighScoreKeepsTheHigherAndTellsListenersOnlyOnARise()
    {
        HighScore highScore = ServiceLocator.GetHighScore();
        List<long> heard = new List<long>();
        highScore.AddListener(heard.Add);

        foreach (long score in new long[] { 10, 5, 10, 20 })
        {
            highScore.NewScore(score);
        }
        Assert.Equal(20, highScore.GetHighScore());
        // 10 rises from the start, 5 is lower, and a second 10 is only equal, so only 10 and 20
        // are heard.
        Assert.Equal(new long[] { 10, 20 }, heard);
    }

    [Fact]
    public void SettingsAreOnByDefaultAndTellTheirOwnListenersOfChanges()
    {
        Settings settings = ServiceLocator.GetSettings();
        Assert.True(settings.GetSettingBool(SettingsType.SFX));
        int calls = 0;
        Action listener = () => calls++;
        settings.AddSettingsListener(SettingsType.SFX, listener);

        settings.SetSetting(SettingsType.SFX, false);
        settings.SetSetting(SettingsType.SFX, false);
        settings.SetSetting(SettingsType.ADS_ENABLED, false);
        // The second false changes nothing, and ADS_ENABLED has its own listeners, so the SFX
        // listener ran once.
        Assert.Equal(1, calls);
        Assert.False(settings.GetSettingBool(SettingsType.SFX));

        settings.RemoveSettingsListener(SettingsType.SFX, listener);
        settings.SetSetting(SettingsType.SFX, true);
        // The removed listener is not called even though the value changed.
        Assert.Equal(1, calls);
        Assert.True(settings.GetSettingBool(SettingsType.SFX));
    }

    [Fact]
    public void MenuManagerStacksMenusAndPopsBack()
    {
        MenuManager manager = UnityEngine.Object.FindObjectOfType<MenuManager>();
        Menu main = manager.rootMenu;

        // An overlay keeps the menu below it shown; the back key waits while it is presented.
        Menu settings = manager.PresentMenu(MenuType.Settings);
        Assert.Same(settings, manager.activeMenu);
        Assert.Same(main, settings.presentingMenu);
        // Back is refused while a menu is still being presented.
        Assert.False(manager.HandleBackButton());
        // Presenting a menu of the same type again returns null.
        Assert.Null(manager.PresentMenu(MenuType.Settings));
        // Settle lets the presentation finish before visibility is checked.
        phone.Settle();
        Assert.True(main.gameObject.activeSelf && settings.gameObject.activeSelf);

        // A full-screen menu hides the one below; a pop goes back one step.
        Menu about = manager.PresentMenu(MenuType.AboutUs);
        phone.Settle();
        Assert.False(settings.gameObject.activeSelf);
        manager.Pop();
        Assert.Same(settings, manager.activeMenu);
        Assert.True(settings.gameObject.activeSelf);
        Assert.False(about.gameObject.activeSelf);
        // The pop cleared the settings menu's link to the menu it had presented.
        Assert.Null(settings.presentedMenu);

        // Back now succeeds and pops the settings menu, returning to the main menu.
        Assert.True(manager.HandleBackButton());
        Assert.Same(main, manager.activeMenu);
        Assert.False(settings.gameObject.activeSelf);
        // At the root a pop does nothing.
        manager.Pop();
        Assert.Same(main, manager.activeMenu);
        Assert.True(main.gameObject.activeSelf);
    }

    [Fact]
    public void BannerCommandsWaitForTheLoadInOrderAndListenersFire()
    {
        MoPubAdapter ads = (MoPubAdapter)ServiceLocator.GetAdvertising();
        List<string> heard = new List<string>();
        // Listeners hear BANNER_SHOWN once the queued commands have run.
        Action<AdEvent> always = e => heard.Add("always " + ads.IsBannerShown()), once = e => heard.Add("once " + e);
        ads.AddListener(AdEvent.BANNER_SHOWN, always);
        // Added twice, yet it is heard only once per show in the asserts below.
        ads.AddListener(AdEvent.BANNER_SHOWN, always);
        // A listener may remove itself while the event fires.
        Action<AdEvent> leaving = null;
        leaving = e => ads.RemoveListener(AdEvent.BANNER_SHOWN, leaving);
        ads.AddListener(AdEvent.BANNER_SHOWN, leaving);
        // A single-fire listener is heard on the first show and not again.
        ads.AddListener(AdEvent.BANNER_SHOWN, once, singleFire: true);
        TextWriter console = Console.Out;
        StringWriter phoneScreen = new StringWriter();
        // Banner commands print their "[phone] banner" lines to the console, which now goes into
        // phoneScreen.
        Console.SetOut(phoneScreen);
        try
        {
            // Show then hide before the banner has loaded: both wait, then run in order.
            ads.ShowBanner();
            ads.HideBanner();
            Assert.Empty(heard);
            // Before the wait, neither command has printed or told a listener anything.
            Assert.Equal("", phoneScreen.ToString());
            phone.Run("wait 0.1");
            Assert.False(ads.IsBannerShown());
            Assert.Equal(new[] { "[phone] banner shown", "[phone] banner hidden" }, Lines(phoneScreen));
            // The hide had already run by the time listeners heard the show, so "always" saw
            // False.
            Assert.Equal(new[] { "once BANNER_SHOWN", "always False" }, heard);

            ads.ShowBanner();
            phone.Run("wait 0.1");
            Assert.True(ads.IsBannerShown());
            Assert.Equal(new[] { "once BANNER_SHOWN", "always False", "always True" }, heard);

            // A loaded banner hides at once; turning ads off hides it and keeps it off.
            ads.RemoveListener(AdEvent.BANNER_SHOWN, always);
            ads.HideBanner();
            // With the banner loaded, the hide takes effect without a wait.
            Assert.False(ads.IsBannerShown());
            ads.ShowBanner();
            phone.Run("wait 0.1");
            Assert.True(ads.IsBannerShown());
            ServiceLocator.GetSettings().SetSetting(SettingsType.ADS_ENABLED, false);
            // Turning ads off in settings hides the banner straight away.
            Assert.False(ads.IsBannerShown());
            ads.ShowBanner();
            phone.Run("wait 0.1");
            // While ads are off, a show request leaves the banner hidden.
            Assert.False(ads.IsBannerShown());
            // Three entries in all: "always" was removed and the last show did not go through.
            Assert.Equal(3, heard.Count);
            Assert.Equal("[phone] banner hidden", Lines(phoneScreen).Last());
        }
        finally
        {
            // Console is restored even when an assert fails, so later output is not captured.
            Console.SetOut(console);
        }
    }

    private static string[] Lines(StringWriter writer, string prefix = "[phone] banner")
    {
        // Splits the captured text into lines, trims each one, including any carriage return, and
        // keeps those that start with the prefix.
        return writer.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).Where(l => l.StartsWith(prefix)).ToArray();
    }

    [Fact]
    public void ADismissedInterstitialIsLoadedAgainForTheNextShow()
    {
        MoPubAdapter ads = (MoPubAdapter)ServiceLocator.GetAdvertising();
        List<AdEvent> heard = new List<AdEvent>();
        foreach (AdEvent e in new[] { AdEvent.INTERSTITIAL_LOADED, AdEvent.INTERSTITIAL_SHOWN, AdEvent.INTERSTITIAL_DISMISSED })
        {
            ads.AddListener(e, heard.Add);
        }
        TextWriter console = Console.Out;
        StringWriter phoneScreen = new StringWriter();
        Console.SetOut(phoneScreen);
        try
        {
            // The unit loaded as the app started.
            ads.ShowInterstitial(MoPubAdUnits.INTERSTITIAL);
            phone.Run("wait 0.1");
            // One show gives shown, then dismissed, then a new load of the same unit.
            Assert.Equal(new[] { AdEvent.INTERSTITIAL_SHOWN, AdEvent.INTERSTITIAL_DISMISSED, AdEvent.INTERSTITIAL_LOADED }, heard);
            ads.ShowInterstitial(MoPubAdUnits.INTERSTITIAL);
            // The second show also prints, so two interstitial lines in all.
            Assert.Equal(2, Lines(phoneScreen, "[phone] interstitial").Length);
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    [Fact]
    public void AnalyticsProxyPassesEveryCallToEachImplementationInOrder()
    {
        List<string> calls = new List<string>();
        List<Analytics> implementations = new List<Analytics> { new Recording("a", calls), new Recording("b", calls) };
        Type proxyType = typeof(Analytics).Assembly.GetType("Assets.Scripts.Framework.Services.Analytics.AnalyticsProxy");
        // The proxy type is not public, so it is found by name and built by reflection around the
        // two recording implementations.
        Analytics proxy = (Analytics)Activator.CreateInstance(proxyType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { implementations }, null);
        Dictionary<string, string> data = new Dictionary<string, string> { { "k", "v" } };

        proxy.Awake();
        proxy.Start();
        proxy.TrackEvent("start", data);
        proxy.TrackRevenue(3);
        proxy.Destroy();
        // Each call reaches "a" and then "b" before the next call starts.
        Assert.Equal(new[] { "a Awake", "b Awake", "a Start", "b Start", "a start k=v", "b start k=v", "a 3", "b 3", "a Destroy", "b Destroy" }, calls);

        // The running app's proxy reaches the analytics SDK with the coin balance of that moment.
        ServiceLocator.GetFinance().Reward(Reason.SCORE_REWARD, 70);
        ServiceLocator.GetAnalytics().TrackEvent("check", data);
        // The last entry in GA.sent carries the event, its data and the balance of 70 as
        // goldBalance.
        Assert.Equal("event check {k=v} payload {goldBalance=70}", GA.sent.Last());
    }

    /// <summary>
    /// Adds one line per call to the shared list, tagged with its name, so the order across
    /// implementations can be checked.
    /// </summary>
    private class Recording : Analytics
    {
        private readonly string _name;
        private readonly List<string> _calls;

        public Recording(string name, List<string> calls)
        {
            _name = name;
            _calls = calls;
        }

        public void Awake() { _calls.Add(_name + " Awake"); }
        public void Start() { _calls.Add(_name + " Start"); }
        public void Destroy() { _calls.Add(_name + " Destroy"); }
        public void TrackRevenue(int amount) { _calls.Add(_name + " " + amount); }
        public void TrackEvent(string eventName, Dictionary<string, string> eventData = null)
        {
            // Writes the event name followed by its data as key=value pairs joined by commas.
            _calls.Add(_name + " " + eventName + " " + string.Join(",", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }

    [Fact]
    public void ChallengeKeepsTheBestScoreAndTellsListeners()
    {
        // The stored score of 7 is set before Start, which reads it.
        ServiceLocator.GetDB().SetInt("UserChallengeScore", 7, false);
        Type type = typeof(Challenge).Assembly.GetType("ChallengeProvider");
        object challenge = Activator.CreateInstance(type, true);
        // Invokes a public method by name; any exception it throws comes back wrapped in
        // TargetInvocationException.
        Func<string, object[], object> call = (name, args) => type.GetMethod(name).Invoke(challenge, args);
        call("Start", new object[0]);
        List<string> heard = new List<string>();
        Action<int> first = s => heard.Add("first " + s), second = s => heard.Add("second " + s);

        // Adding a listener tells every listener the current score.
        call("AddScoreListener", new object[] { first });
        call("AddScoreListener", new object[] { second });
        call("SetScore", new object[] { 7 });
        call("SetScore", new object[] { 5 });
        call("SetScore", new object[] { 9 });
        // Trace: first hears 7 when added; second's add tells both 7; setting 7 again and then 5
        // tells no one; 9 tells both.
        Assert.Equal(new[] { "first 7", "first 7", "second 7", "first 9", "second 9" }, heard);
        Assert.Equal(9, call("GetScore", new object[0]));
        // The new best is also written back to the DB.
        Assert.Equal(9, ServiceLocator.GetDB().GetInt("UserChallengeScore"));

        call("RemoveScoreListener", new object[] { first });
        // Removing a listener that is no longer there throws, and the inner message says the list
        // does not contain it.
        TargetInvocationException unknown = Assert.Throws<TargetInvocationException>(() => call("RemoveScoreListener", new object[] { first }));
        Assert.Contains("does not contain", unknown.InnerException.Message);
        call("SetScore", new object[] { 12 });
        Assert.Equal("second 12", heard.Last());
        // Only "second 12" was added, so six entries in all.
        Assert.Equal(6, heard.Count);
    }

    [Fact]
    public void AbTestGroupIsDrawnOnceAndKept()
    {
        DB db = ServiceLocator.GetDB();
        int stored = db.GetInt("ab_test_group", -1);
        // The group stored when the app started is 0 or 1.
        Assert.InRange(stored, 0, 1);

        // Later runs read the stored group whatever the random draw.
        for (int seed = 0; seed < 8; seed++)
        {
            // InitState fixes the random sequence, so each seed gives a repeatable draw.
            UnityEngine.Random.InitState(seed);
            ABTestManager manager = new ABTestManager();
            manager.Awake();
            Assert.Equal(stored, (int)manager.myGroup);
        }
        Restart();
        // The stored group survives a Restart.
        Assert.Equal(stored, ServiceLocator.GetDB().GetInt("ab_test_group", -1));

        // A draw stores the group it gives; both groups come up.
        HashSet<ABTestManager.Group> drawn = new HashSet<ABTestManager.Group>();
        for (int seed = 0; seed < 20; seed++)
        {
            UnityEngine.Random.InitState(seed);
            ABTestManager manager = new ABTestManager();
            manager.AssignToGroup();
            drawn.Add(manager.myGroup.Value);
            // Each AssignToGroup writes the group it picked to the DB.
            Assert.Equal((int)manager.myGroup, ServiceLocator.GetDB().GetInt("ab_test_group", -1));
        }
        // Across the 20 seeds both groups were drawn.
        Assert.Equal(2, drawn.Count);
    }
}
