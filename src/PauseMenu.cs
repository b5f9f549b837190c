/*
 * Pause popup with sound toggle, restart, home and resume. Restart and home are published on the
 * message bus, and resume pops the popup. Game time is frozen once the popup has appeared and set
 * back to 1 after it disappears.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Framework.Services;

public class PauseMenu : Popup {

    public ToggleSprites soundSprites;
    public Button soundButton;

    public void OnSoundToggle(){
        var settings = ServiceLocator.GetSettings();
        // Flips the stored SFX flag, writes it out at once with Flush, then refreshes the icon.
        settings.SetSetting(SettingsType.SFX, !settings.GetSettingBool(SettingsType.SFX));
        ServiceLocator.GetDB().Flush();
        UpdateUI();
    }

    public void OnRestart(){
        MessageBus.Event evnt = new MessageBus.Event(MessageBus.Topic.GAME_RESTART);
        MergedServiceProvider.GetService<MessageBus>().Publish(evnt);
    }

    public void OnHome(){
        MessageBus.Event evnt = new MessageBus.Event(MessageBus.Topic.GAME_GO_HOME);
        MergedServiceProvider.GetService<MessageBus>().Publish(evnt);
    }

    public void OnPlay(){
        _menuManager.Pop();
    }

    internal override void OnMenuWillAppear()
    {
        base.OnMenuWillAppear();
        UpdateUI();
    }

    internal override void OnMenuDidAppear()
    {
        base.OnMenuDidAppear();
        Time.timeScale = 0f;
    }

    internal override void OnMenuDidDisappear()
    {
        base.OnMenuDidDisappear();
        Time.timeScale = 1f;
    }

    private void UpdateUI(){
        var settings = ServiceLocator.GetSettings();
        // The icon is the first child of the sound button; SetNativeSize resizes it to whichever
        // sprite is chosen.
        var image = soundButton.transform.GetChild(0).GetComponent<Image>();
        image.sprite = settings.GetSettingBool(SettingsType.SFX) ? soundSprites.onSprite : soundSprites.offSprite;
        image.SetNativeSize();
    }
}
