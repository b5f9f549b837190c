/*
 * An expanding settings panel whose buttons flip the sound and notification settings, open the
 * contact mail and the social pages, and present the language and about menus. Each toggle
 * refreshes the button icons and floats a localized on/off message 25 units above the button.
 * UpdateUI also runs as the menu appears, so the icons match the stored state. The open/close
 * animation tweens the panel's left edge and top edge as two separate LeanTween values.
 */
using UnityEngine;
using UnityEngine.UI;
using MenuSystem;
using Assets.Scripts.Framework.Services;
using System;

public class SettingsMenu : ExpandingMenu {

    [SerializeField] public ToggleSprites soundSprites;
    [SerializeField] public ToggleSprites notificationSprites;
    [SerializeField] public Button soundButton;
    [SerializeField] public Button notificationButton;
    [SerializeField] public Button restorePurchaseButton;

    public void OnSoundToogle()
    {
        var settings = ServiceLocator.GetSettings();
        var newValue = !settings.GetSettingBool(SettingsType.SFX);
        settings.SetSetting(SettingsType.SFX, newValue);
        
        // Flushing the database right after the change stores the sound setting at once.
        ServiceLocator.GetDB().Flush();

        UpdateUI();

        SendUIEvent("sound", newValue ? "true" : "false");

        var toggleMessage = newValue ? ServiceLocator.GetLocalization().GetString(LocalizationKeys.SOUNDS_ON) : ServiceLocator.GetLocalization().GetString(LocalizationKeys.SOUNDS_OFF);
        FloatingTextManager.CreateFloatingText(toggleMessage, soundButton.transform.position + new Vector3(0, 25f, 0));
    }

    public void OnNotificationToggle() {
        var notify = ServiceLocator.GetNotification();
        // The notification flag is flipped on the service directly, with no database flush here.
        notify.isEnabled = !notify.isEnabled;

        UpdateUI();

        SendUIEvent("notification", notify.isEnabled ? "true" : "false");

        var toggleMessage = notify.isEnabled ? ServiceLocator.GetLocalization().GetString(LocalizationKeys.NOTIFICATIONS_ON) : ServiceLocator.GetLocalization().GetString(LocalizationKeys.NOTIFICATIONS_OFF);
        FloatingTextManager.CreateFloatingText(toggleMessage, notificationButton.transform.position + new Vector3(0, 25f, 0));
    }

    public void OnContact() {

        var subject = "Merged%20Support";
        var message =  "User%20ID:%20" + 
        ServiceLocator.GetUserService().GetUserID() + WWW.EscapeURL("\n") +
        "Version:%20" + AppSettings.version + "(" + AppSettings.buildNumber + ")" + WWW.EscapeURL("\n\n") +
        "Type%20your%20message%20here:" + WWW.EscapeURL("\n\n");

        Application.OpenURL("mailto:support@helpdesk.example" +"?subject=" + subject + "&body=" + message);
        SendUIEvent("contact");
    }

    public void OnFacebook() {
        // Only iPhone and Android players open the page and send the event; on other platforms
        // nothing happens.
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                Application.OpenURL("https://facebook.example/app-page");
                SendUIEvent("facebook");
                break;
            case RuntimePlatform.Android:
                Application.OpenURL("https://facebook.example/app-page");
                SendUIEvent("facebook");
                break;
            default:
                break;
        }
    }

    public void OnTwitter() {
        // Same platform rule as OnFacebook.
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                Application.OpenURL("https://twitter.example/app-page");
                SendUIEvent("twitter");
                break;
            case RuntimePlatform.Android:
                Application.OpenURL("https://twitter.example/app-page");
                SendUIEvent("twitter");
                break;
            default:
                break;
        }
    }

    public void OnChangeLanguage()
    {
        // Pops this menu before presenting the language menu, whereas OnAboutUs presents on top
        // without popping.
        _menuManager.Pop();
        _menuManager.PresentMenu(MenuSystem.MenuType.Language);
    }

    public void OnAboutUs()
    {
        SendUIEvent("about");
        _menuManager.PresentMenu(MenuSystem.MenuType.AboutUs);
    }

    public void OnClose()
    {
        Close();
    }

    internal override void OnMenuWillAppear()
    {
        base.OnMenuWillAppear();

        UpdateUI();
    }

    protected override Vector2 GetExtendedSize()
    {
        // Uses offsetMin.x and offsetMax.y as the size pair, the same two components that Animate
        // tweens.
        return new Vector2(_rectTransform.offsetMin.x, _rectTransform.offsetMax.y);
    }

    protected override Vector2 GetClosedSize()
    {
        return new Vector2(_rectTransform.offsetMin.x, _rectTransform.offsetMax.y);
    }

    protected override void Animate(Vector2 initialSize, Vector2 finalSize, float duration, Action onComplete)
    {
        // The x tween drives offsetMin.x and the y tween drives offsetMax.y, over the same
        // duration. Each completion snaps its component to _extendedSize, and onComplete is called
        // only from the y tween.
        LeanTween.value(
        gameObject,
        value => {
            _rectTransform.offsetMin = new Vector2(value, _rectTransform.offsetMin.y);
        },
        initialSize.x,
        finalSize.x,
        duration
        )
        .setEase(LeanTweenType.easeInCubic)
        .setOnComplete(() => {
            _rectTransform.offsetMin = new Vector2(_extendedSize.x, _rectTransform.offsetMin.y);
        });

        LeanTween.value(
        gameObject,
        value => {
            _rectTransform.offsetMax = new Vector2(_rectTransform.offsetMax.x, value);
        },
        initialSize.y,
        finalSize.y,
        duration
        )
        .setEase(LeanTweenType.easeInCubic)
        .setOnComplete(() => {
            _rectTransform.offsetMax = new Vector2(_rectTransform.offsetMax.x, _extendedSize.y);
            onComplete();
        });
    }

    private void UpdateUI()
    {
        var notify = ServiceLocator.GetNotification();
        // The icon is the Image on the button's first child; SetNativeSize resizes it to each
        // sprite's own size.
        var notifyIcon = notificationButton.transform.GetChild(0).GetComponent<Image>();
        notifyIcon.sprite = notify.isEnabled ? notificationSprites.onSprite : notificationSprites.offSprite;
        notifyIcon.SetNativeSize();

        var settings = ServiceLocator.GetSettings();
        var soundIcon = soundButton.transform.GetChild(0).GetComponent<Image>();
        soundIcon.sprite = settings.GetSettingBool(SettingsType.SFX) ? soundSprites.onSprite : soundSprites.offSprite;
        soundIcon.SetNativeSize();
    }

    void SendUIEvent(string buttonName, string state = "")
    {
    }
}
