/*
 * In-game HUD that shows the score, high score, coin balance and short-lived found-word messages.
 * Score, block placement and found words arrive through the message bus, while high score and
 * balance come through listeners on their services; all of these are registered in Start and
 * removed in OnDestroy. Found words are queued and shown one at a time for two seconds each. The
 * back button publishes a pause event.
 */
using Assets.Scripts.Framework.Services;
using MenuSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InGameMenu : Menu, MessageBus.Subscriber {

    public Text scoreText;
    public Text highScoreText;
    public Text coinText;
    public Image coinIcon;
    public Text infoText;
    public Text replacePieceBoosterPriceText;
    public Button replacePieceBoosterButton;

    private MessageBus _messageBus;

    private bool _isPresenting;

    void Awake(){
        // These zeros are placeholders until Start reads the real values from the services.
        scoreText.text = "0";
        highScoreText.text = "0";
        coinText.text = "0";
    }

    void Start(){
        _messageBus = MergedServiceProvider.GetService<MessageBus>();
        _messageBus.Subscribe(MessageBus.Topic.SCORE_UPDATE, this);
        _messageBus.Subscribe(MessageBus.Topic.BLOCK_PLACE, this);
        _messageBus.Subscribe(MessageBus.Topic.WORD_FOUND, this);

        scoreText.text = MergedServiceProvider.GetService<IScoreManager>().rawScore.ToString();
        highScoreText.text = ServiceLocator.GetHighScore().GetHighScore().ToString();
        coinText.text = ServiceLocator.GetFinance().GetBalance().ToString();

        ServiceLocator.GetHighScore().AddListener(OnHighScoreUpdate);
        ServiceLocator.GetFinance().AddBalanceUpdateListener(OnBalanceUpdate);
    }
    
    void OnDestroy(){
        _messageBus.Unsubscribe(MessageBus.Topic.SCORE_UPDATE, this);
        _messageBus.Unsubscribe(MessageBus.Topic.BLOCK_PLACE, this);
        _messageBus.Unsubscribe(MessageBus.Topic.WORD_FOUND, this);
        ServiceLocator.GetHighScore().RemoveListener(OnHighScoreUpdate);
        ServiceLocator.GetFinance().RemoveBalanceUpdateListener(OnBalanceUpdate);
    }

    public void OnPause(){
        MessageBus.Event evnt = new MessageBus.Event(MessageBus.Topic.GAME_PAUSE, this);
        MergedServiceProvider.GetService<MessageBus>().Publish(evnt);
    }

    internal override void Present(Action onComplete)
    {
        onComplete();
    }

    internal override bool HandleBackButton()
    {
        OnPause();
        return true;
    }

    public void OnEvent(MessageBus.Event anEvent){
        switch (anEvent.topic) {

        case MessageBus.Topic.SCORE_UPDATE:
            // Event payloads are read by key and cast directly, so a SCORE_UPDATE must carry an
            // int under score and a WORD_FOUND a string under word.
            int score = (int)anEvent.data ["score"];
            OnScoreUpdate(score);
            break;
        case MessageBus.Topic.WORD_FOUND:
            string word = (string)anEvent.data["word"];
            OnWordFound(word);
            break;
        case MessageBus.Topic.BLOCK_PLACE:
            // Placing a block clears any word on screen and sets the font size to 140.
            infoText.text = string.Empty;
            infoText.fontSize = 140;
            break;
        default:
            break;
        }
    }

    void OnHighScoreUpdate(long score){
        highScoreText.text = score.ToString();
    }

    void OnScoreUpdate(int score){
        scoreText.text = score.ToString();
    }

    void OnBalanceUpdate(int coins){
        coinText.text = coins.ToString();
    }

    /// <summary>
    /// Words waiting to be shown, oldest first; _isPresenting marks that one is on screen.
    /// </summary>
    List<string> _queuedWords = new List<string>();

    void OnWordFound(string word){
        _queuedWords.Add(word);
        PresentQueuedWord();
    }

    void PresentQueuedWord(){
        // Does nothing while a word is showing; the running coroutine calls back here when its two
        // seconds are up, so three words found together appear at 0, 2 and 4 seconds.
        if(_queuedWords.Count == 0 || _isPresenting) return;
        string word = _queuedWords[0];
        _queuedWords.RemoveAt(0);
        StartCoroutine(PresentWord(word));
    }

    IEnumerator PresentWord(string word){
        _isPresenting = true;
        infoText.text = word.ToUpper();
        // WaitForSeconds uses scaled time, so the wait stretches or stops when Time.timeScale
        // changes, as it does under the pause menu.
        yield return new WaitForSeconds(2);
        _isPresenting = false;
        infoText.text = string.Empty;
        PresentQueuedWord();
    }
}
