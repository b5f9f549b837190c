/*
 * These tests drive the menu scene through the phone's text commands ("click", "back", "quit") and
 * check what it prints, the service state behind each button, and the save folder. Each test gets
 * a fresh app from the base class. Restart quits and reopens over the same save folder, so
 * anything still true after a Restart comes from saved data. The Line helper reads the printed
 * screen one menu at a time.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Storage;
using com.brataren.tentenworld.finance.transactions;
using UnityStandIn;
using Xunit;

/// <summary>
/// One test for each job of the menu scene, through the start's commands.
/// </summary>
public class MenuJobTests : PhoneTest
{
    private string Line(string menu)
    {
        // Returns the first screen line that starts with the menu name, or "" when none does, so
        // an Assert.Equal with "" means that menu is not on screen.
        return Screen().Split('\n').FirstOrDefault(l => l.StartsWith(menu)) ?? "";
    }

    [Fact]
    public void MainMenuShowsHighScoreAndCoins()
    {
        ServiceLocator.GetFinance().Reward(Reason.SCORE_REWARD, 50);
        ServiceLocator.GetHighScore().NewScore(120);
        // The reward and score are set before the Restart, so the header must be built from values
        // read back at startup.
        Restart();
        Assert.Equal("mainMenu  highScore: 120  coins: 50  [play]  [store]  [settings]", Line("mainMenu"));
    }

    [Fact]
    public void SettingsOpensAndCloses()
    {
        phone.Run("click settings");
        Assert.Contains("[contact]  [facebook]  [twitter]  [language]  [about]  [close]", Line("settingsMenu"));
        phone.Run("click close");
        Assert.Equal("", Line("settingsMenu"));
        Assert.Contains("[settings]", Line("mainMenu"));
    }

    [Fact]
    public void SoundAndNotificationTogglesShowAndKeepTheirState()
    {
        phone.Run("click settings");
        Assert.Contains("[sound: on]  [notifications: on]", Line("settingsMenu"));
        // Each toggle prints a quoted message and changes the service value; the asserts after the
        // Restart show both values were saved.
        phone.Run("click sound");
        Assert.Contains("\"Sounds off\"", Screen());
        phone.Run("click notifications");
        Assert.Contains("\"Notifications off\"", Screen());
        Assert.Contains("[sound: off]  [notifications: off]", Line("settingsMenu"));
        Assert.False(ServiceLocator.GetSettings().GetSettingBool(SettingsType.SFX));
        Assert.False(ServiceLocator.GetNotification().isEnabled);

        Restart();
        phone.Run("click settings");
        Assert.Contains("[sound: off]  [notifications: off]", Line("settingsMenu"));
        phone.Run("click sound");
        Assert.True(ServiceLocator.GetSettings().GetSettingBool(SettingsType.SFX));

        // Each click's sound plays on the one audio source.
        phone.Run("click close");
        phone.Run("click settings");
        // After several clicks and a close and reopen, the EffectPlayer root object still has
        // exactly one AudioSource component.
        Assert.Single(Engine.rootObjects.Single(go => go.name == "EffectPlayer").GetComponents<UnityEngine.AudioSource>());
    }

    [Fact]
    public void ContactFacebookAndTwitterOpenTheirUrls()
    {
        phone.Run("click settings");
        // PhoneOutput.Of runs the three commands in order and returns everything they printed.
        string printed = PhoneOutput.Of(phone, "click contact", "click facebook", "click twitter");
        Assert.Contains("[phone] opens URL mailto:support@helpdesk.example?subject=", printed);
        Assert.Contains("[phone] opens URL https://facebook.example/app-page", printed);
        Assert.Contains("[phone] opens URL https://twitter.example/app-page", printed);
    }

    [Fact]
    public void ALanguageChosenInTheLanguageMenuChangesTheStrings()
    {
        Assert.Equal("Sounds on", ServiceLocator.GetLocalization().GetString(LocalizationKeys.SOUNDS_ON));
        phone.Run("click settings");
        phone.Run("click language");
        // Opening the language menu takes the settings menu off screen rather than stacking over
        // it.
        Assert.Equal("", Line("settingsMenu"));
        Assert.Contains("[English]  [Deutsch]  [close]", Line("languageMenu"));

        phone.Run("click Deutsch");
        // Choosing a language also closes the language menu.
        Assert.Equal("", Line("languageMenu"));
        phone.Run("click settings");
        phone.Run("click sound");
        // The sound toast now uses the German string for "Sounds off".
        Assert.Contains("\"Ton aus\"", Screen());
        Assert.Equal(1f, UnityEngine.Time.timeScale);
    }

    [Fact]
    public void AboutUsOpensAndCloses()
    {
        phone.Run("click settings");
        phone.Run("click about");
        Assert.Equal("aboutUs  title: About us  [close]", Line("aboutUs"));
        phone.Run("click close");
        Assert.Equal("", Line("aboutUs"));
        Assert.NotEqual("", Line("settingsMenu"));
    }

    [Fact]
    public void StoreOpens()
    {
        phone.Run("click store");
        // TrimEnd drops trailing spaces, so this checks the store line has nothing after its name.
        Assert.Equal("store", Line("store").TrimEnd());
    }

    [Fact]
    public void BackPopsAMenuAndQuitsFromTheMainMenu()
    {
        phone.Run("click settings");
        // Run returns true when the back command was handled.
        Assert.True(phone.Run("back"));
        Assert.Equal("", Line("settingsMenu"));
        Assert.NotEqual("", Line("mainMenu"));

        // A second back, now at the main menu, quits the app.
        Assert.Contains("[phone] app quits", PhoneOutput.Of(phone, "back"));
        Assert.True(UnityStandIn.Engine.quitRequested);
    }

    [Fact]
    public void StorageIsOneEncryptedFileThatSurvivesARestart()
    {
        ServiceLocator.GetFinance().Reward(Reason.SCORE_REWARD, 7);
        string file = Directory.GetFiles(dataPath).Single();
        Assert.Equal(EncryptedStorage.FILE_NAME, Path.GetFileName(file));
        // The save is a single file named EncryptedStorage.FILE_NAME, and its text holds no plain
        // "coins=" entry.
        Assert.DoesNotContain("coins=", File.ReadAllText(file));

        Restart();
        // The balance of 7 is read back from that file after the Restart.
        Assert.Equal(7, ServiceLocator.GetFinance().GetBalance());
    }
}
