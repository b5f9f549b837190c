/*
 * Game-over screen that shows the run's score, coins and merge count, and lets the player go home,
 * restart, or share an image of the grid. The three public counters are read when the menu
 * appears, so they need to be set before then. OnMenuWillAppear resets the texts and circles to
 * zero and picks a random localized compliment, then OnMenuDidAppear counts them up to their
 * targets. Home and restart are published as message bus events rather than handled here. The
 * shared image is rendered once per appearance and cached for repeat shares.
 */
using System;
using Assets.Scripts.Framework.Services;
using MenuSystem;
using UnityEngine;
using UnityEngine.UI;

public class GameOverMenu : Menu
{
    public int coin;
    public int score;
    public int merge;

    public Text feedbackText;
    public Text scoreText;
    public Text mergeCountText;
    public Text coinsGainedText;
    public Text coinsGainedTitleText;
    public Image coinCircle;
    public Image mergeCircle;
    public Button watchAdButton;

    public bool animateCircles;
    public GameObject shareOverlayPrefab;
    public GameObject gridGO;
    
    private Texture2D shareImage;

    /// <summary>
    /// One of these is picked at random for each rendered share image; it tints the ShareWhite
    /// image and, at half of each channel, the SubText label.
    /// </summary>
    private static Color[] shareColors = new Color[]
    {
        new Color(77/255f, 85/255f, 164/255f),
        new Color(243/255f, 112/255f, 34/255f),
        new Color(255/255f, 49/255f, 88/255f),
        new Color(60/255f, 138/255f, 218/255f),
        new Color(130/255f, 188/255f, 51/255f),
        new Color(255/255f, 201/255f, 37/255f)
    };

    private LocalizationKeys[] feedbackKeys = new LocalizationKeys[]{
        LocalizationKeys.GREAT,
        LocalizationKeys.FANTASTIC,
        LocalizationKeys.AMAZING,
        LocalizationKeys.AWESOME,
        LocalizationKeys.SUPER,
        LocalizationKeys.BRILLIANT,
        LocalizationKeys.OUTSTANDING,
        LocalizationKeys.CREATIVE,
        LocalizationKeys.INNOVATIVE,
        LocalizationKeys.MASTERPIECE
    };

    public void OnHome(){
        MessageBus.Event evnt = new MessageBus.Event(MessageBus.Topic.GAME_GO_HOME);
        MergedServiceProvider.GetService<MessageBus>().Publish(evnt);
    }

    public void OnRestart(){
        MessageBus.Event evnt = new MessageBus.Event(MessageBus.Topic.GAME_RESTART);
        MergedServiceProvider.GetService<MessageBus>().Publish(evnt);
    }

    public void OnShare(){

        Debug.Log("[OnShare] Share button pressed...");

        // A null cache means nothing has been rendered since the menu last appeared, so the
        // overlay is built and the grid rendered; otherwise the cached copy is shared directly.
        if(shareImage == null){

            Debug.Log("[OnShare] No cached screenshot detected. Taking screen shot and preparing image...");

            var overlay = Instantiate(shareOverlayPrefab);

            var shareWhiteColor = shareColors[UnityEngine.Random.Range(0, shareColors.Length)];

            foreach(var text in overlay.GetComponentsInChildren<Text>()){
                if(text.text == "SCORE_HERE"){
                    text.text = "" + score;
                }

                if(text.name == "SubText"){
                    text.color = new Color(shareWhiteColor.r / 2, shareWhiteColor.g / 2, shareWhiteColor.b / 2);
                }
            }

            foreach(var image in overlay.GetComponentsInChildren<Image>()){
                if(image.name == "ShareWhite"){
                    image.color = shareWhiteColor;
                }
            }

            // ShareImage is passed as the callback that receives the rendered texture; it caches a
            // copy and then opens the share sheet.
            GameObjectRenderer.RenderGameObject(
                gridGO,
                865,
                445,
                ShareImage,
                new Vector3(6.5f, 0, 0),
                Vector3.one * 0.7f,
                Color.black,
                overlay);
        }
        else{
            
            Debug.Log("[OnShare] Cached screenshot is present, using that...");

            ShareImage(shareImage);

        }
    }

    void ShareImage(Texture2D tex){

        // Only the first texture after each appearance is copied into the cache; later calls pass
        // the cached texture itself and leave it in place.
        if(shareImage == null){
            shareImage = new Texture2D(tex.width, tex.height);
            shareImage.SetPixels(tex.GetPixels());
            shareImage.Apply();
        }

        Debug.Log("[OnShare] Entering system share UI...");

        NativeShare.ShareImage(tex);
    }

    internal override void OnMenuWillAppear()
    {
        // Drops the previous run's cached share image so the next share is rendered again with the
        // current score.
        Destroy(shareImage);
        shareImage = null;

        base.OnMenuWillAppear();

        var feedbackIndex = UnityEngine.Random.Range(0, feedbackKeys.Length);
        
        feedbackText.text = ServiceLocator.GetLocalization().GetString(feedbackKeys[feedbackIndex]);
        
        var videoAD = ServiceLocator.GetVideoAD();
        
        // Watching an ad is offered only when a video ad is available and the coin count is
        // non-zero.
        watchAdButton.interactable = videoAD.isAvailable && coin != 0;

        // Texts start at 0 and circles empty; the animated calls in OnMenuDidAppear count up from
        // this state.
        SetScore(0, false);
        SetCircleProgress(coinsGainedText, coinCircle, 0, 0f, false);
        SetCircleProgress(mergeCountText, mergeCircle, 0, 0f, false);
    }

    internal override void OnMenuDidAppear()
    {
        base.OnMenuDidAppear();
        SetScore(score, true);
        SetCircleProgress(coinsGainedText, coinCircle, coin,    1f, animateCircles);
        SetCircleProgress(mergeCountText,  mergeCircle,  merge, 1f, animateCircles);
    }

    internal override void Present(Action onComplete)
    {
        onComplete();
    }

    internal override bool HandleBackButton()
    {
        OnHome();
        return true;
    }

    /// <summary>
    /// Animated mode tweens a factor from 0 to 1 over one second with ease-out and shows the
    /// ceiling of score times factor: for a score of 250 and a factor of 0.41 the text reads 103.
    /// Completion writes the exact score.
    /// </summary>
    private void SetScore(int score, bool animated)
    {
        if(!animated)
        {
            scoreText.text = score.ToString();
            return;
        }

        LeanTween
            .value(gameObject, value => { scoreText.text = Mathf.CeilToInt(score * value).ToString(); }, 0f, 1f, 1f)
            .setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
            {
                scoreText.text = score.ToString();
            });
    }

    /// <summary>
    /// Without animation, the text and fill are set at once. With animation, the fill tweens from
    /// its current amount to targetProgress while the number counts up to targetValue over the same
    /// second.
    /// </summary>
    private void SetCircleProgress(Text targetText, Image targetCircle, int targetValue, float targetProgress, bool animated)
    {
        if(!animated)
        {
            targetText.text = targetValue.ToString();
            targetCircle.fillAmount = targetProgress;
        }
        else
        {
            var totalDuration = 1f;
            var initialFillAmount = targetCircle.fillAmount;

            LeanTween.value(gameObject, value =>
            {
                targetCircle.fillAmount = value;
            }
            , initialFillAmount, targetProgress, totalDuration)
                .setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
                {
                    targetCircle.fillAmount = targetProgress;
                });

            // Counting resumes from the value already displayed, so the text must hold a plain
            // integer, which the non-animated call leaves there.
            var currentValueCircle = int.Parse(targetText.text);

            // The start factor is the displayed value over the target: showing 20 with a target of
            // 40 gives 0.5, so counting runs from 20. A zero target starts from 0 and avoids
            // dividing by zero.
            var valueCircleMultiplier = (targetValue == 0) ? 0 : (float)currentValueCircle/targetValue;

            LeanTween.value(gameObject, value =>
            {
                targetText.text = (Mathf.CeilToInt(targetValue * value).ToString());
            },
            valueCircleMultiplier, 1f, totalDuration)
            .setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
            {
                targetText.text = targetValue.ToString();
            });
        }
    }
}
