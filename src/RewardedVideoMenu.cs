/*
 * A popup that counts up the coins earned in a ring, offers a rewarded video to double them, and
 * reports back through onClose. OnWatch starts the ad. The video service's OnAdEnd swaps the watch
 * and close buttons for accept, and OnAdClosed grants the extra coins and animates the ring to
 * full. The ad handlers stay bound for as long as the object exists, so they run for any ad end or
 * close the service raises in that time.
 */
using Assets.Scripts.Framework.Services;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardedVideoMenu : Popup {

    [HideInInspector]
    public int coinsEarned;

    public Button watchButton;
    public Button closeButton;
    public Button acceptButton;
    public Button popupCloseButton;
    public Image coinCircle;
    public Text coinText;
    public Text coinTitleText;
    public Text infoText;

    public bool didWatchVideoAD { get; private set; }

    public Action<RewardedVideoMenu> onClose;

    void Awake()
    {
        ServiceLocator.GetVideoAD().OnAdClosed += HandleOnAdClosed;
        ServiceLocator.GetVideoAD().OnAdEnd += HandleOnAdEnd;
    }

    void OnDestroy()
    {
        ServiceLocator.GetVideoAD().OnAdClosed -= HandleOnAdClosed;
        ServiceLocator.GetVideoAD().OnAdEnd -= HandleOnAdEnd;
    }

    void HandleOnAdClosed(object sender, EventArgs e)
    {
        didWatchVideoAD = true;
        var multiplier = 2;
        // With a multiplier of 2, the reward equals the coins already earned: 30 earned grants 30
        // more, giving 60 shown and a full ring.
        var coinsRewarded = coinsEarned * (multiplier - 1);
        coinsEarned += coinsRewarded;
        RewardDoubleCoins(coinsRewarded);
        SetCircleProgress(coinText, coinCircle, coinsEarned, 1f, true);
        ServiceLocator.GetAudio().PlayEffect(AudioService.Dictionary.Effect.GAIN_COIN);
    }

    void HandleOnAdEnd(object sender, EventArgs e)
    {
        watchButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);
        acceptButton.gameObject.SetActive(true);
        var multiplier = 2;
        infoText.text = multiplier + "x " + ServiceLocator.GetLocalization().GetString(LocalizationKeys.COINS);
    }

    void RewardDoubleCoins(int coinsRewarded)
    {
        ServiceLocator.GetFinance().Reward(com.brataren.tentenworld.finance.transactions.Reason.VIDEO_REWARD, coinsRewarded);
    }

    public void OnWatch()
    {
        var ad = ServiceLocator.GetVideoAD();
        if (ad.isAvailable) {
            ServiceLocator.GetAnalytics().TrackEvent("ad_install", new Dictionary<string, string>() {
                { "type"        , "show" },
                { "content"     , "rewarded" },
                { "gold_balance", ServiceLocator.GetFinance().GetBalance().ToString() }
            });
            // The reward comes from HandleOnAdClosed, not from the success callback; a failure is
            // only logged.
            ad.PlayAD(() => {}, () => { Debug.Log("[RVM] Video ad failed"); });
        }
    }

    public void OnClose()
    {
        _menuManager.Pop();

        // onClose sees didWatchVideoAD and coinsEarned before the flag is reset below.
        if (onClose != null)
        {
            onClose(this);
        }

        didWatchVideoAD = false;
    }

    internal override void OnMenuWillAppear()
    {
        base.OnMenuWillAppear();

        // Sets the text to 0 without animation; the animated path later parses that text as an
        // integer.
        SetCircleProgress(coinText, coinCircle, 0, 0f, false);

        // Offers the video again, whatever an earlier appearance left shown.
        watchButton.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(true);
        acceptButton.gameObject.SetActive(false);

        var multiplier = 2;
        infoText.text = string.Format(ServiceLocator.GetLocalization().GetString(LocalizationKeys.DOUBLE_COINS_QUESTION), multiplier.ToString());
    }

    internal override void OnMenuDidAppear()
    {
        base.OnMenuDidAppear();

        // After 0.1 s, the ring counts up to coinsEarned and fills halfway.
        LeanTween.delayedCall(0.1f, () => {
            SetCircleProgress(coinText, coinCircle, coinsEarned, 0.5f, true);
        });
    }

    internal override bool HandleBackButton() {
        OnClose();
        // Returning true reports the back button as handled.
        return true;
    }

    /// <summary>
    /// Tweens the fill and the number together over 1 s with easeOutQuad; onComplete runs after the
    /// number tween ends.
    /// </summary>
    void SetCircleProgress(Text targetText, Image targetCircle, int targetValue, float targetProgress, bool animated, Action onComplete = null) {
        if (!animated)
        {
            targetText.text = targetValue.ToString();
            targetCircle.fillAmount = targetProgress;
            return;
        }

        var duration = 1f;

        var initialFillAmount = targetCircle.fillAmount;
        LeanTween.value(gameObject, value => {
            targetCircle.fillAmount = value;
        }, initialFillAmount, targetProgress, duration)
        .setEase(LeanTweenType.easeOutQuad)
        .setOnComplete(
            () => { targetCircle.fillAmount = targetProgress; }
        );

        // Counts up from the value already shown. The text tween runs a fraction from
        // current/target up to 1 and shows ceil(target × fraction). For example, text 30 with
        // target 60 starts at 0.5 and passes 45 at 0.75; a target of 0 starts at 0. The shown text
        // must parse as an integer.
        var currentValueCircle = int.Parse(targetText.text);
        var valueCircleMultiplier = targetValue != 0 ? (float)currentValueCircle / targetValue : 0f;
        LeanTween.value(gameObject, value => {
            targetText.text = Mathf.CeilToInt(targetValue * value).ToString();
        }, valueCircleMultiplier, 1, duration)
        .setEase(LeanTweenType.easeOutQuad)
        .setOnComplete(
            () => { 
                targetText.text = targetValue.ToString();
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        );
    }
}
