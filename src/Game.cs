using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Framework.SceneAttach;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Game.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Boosters;
using Assets.Scripts.Framework.Storage;
using InputSystem;
using MenuSystem;
using com.brataren.tentenworld.finance.transactions;

/// <summary>
/// This class implements an MVC architectural pattern where the business logic is in Board/Piece Tray
/// and UI/key inputs are here.
/// All user commands are handled here imlemented in other scripts (or model)
/// </summary>
public class Game : MonoBehaviour, MessageBus.Subscriber {
    /// <summary>
    /// Set once EndGame runs; it blocks saving when leaving or quitting afterwards.
    /// </summary>
    public bool didGameFinish { get; private set; }

    public UIMaskComponent maskComponent;
    public GameObject parseInitializerPrefab;
    public InputManager inputManager;
    public MenuManager menuManager;
    public InGameMenu inGameMenu;
    public Board board;

    public float scoreMultiplier;

    private const string GAME_START_COUNT_KEY = "game_start_count";
    
    private BlockData _blockData;
    
    private PieceGenerator _pieceGeneratorObject;
    private IPieceGenerator _defaultPieceGenerator;
    private MessageBus _defaultMessageBus;
    private ScoreManager _scoreManager;
    private TutorialEngine _tutorialEngine;
    private DataTracker _dataTracker;

    private bool _isRestarting;

    private float boosterHelpTextTimer;
    private float boosterHelpTextDelay = 4f; // Amount of seconds that must be passed before showing the help text for the swap booster.
    private float boosterHelpTextDuration = 2.5f;

    /// <summary>
    /// Wires services, the piece generator and bus subscriptions before the board and tray use
    /// them.
    /// </summary>
    void Awake() {
        Assets.Scripts.Game.Config.Initialize();
        MergedConfig.InitializeGame();
        
		// Unity defaults to VSync! -> v60
		Application.targetFrameRate = 60;
        
        _dataTracker = GetComponent<DataTracker>();
        MergedServiceProvider.Bind<DataTracker>(_dataTracker);
        
        _blockData = Resources.Load<BlockData>("BlockData");
        
        _defaultMessageBus = MergedServiceProvider.GetService<MessageBus>();
        
        // Cast assumes the bound IScoreManager is a ScoreManager; any other type throws here.
        _scoreManager = (ScoreManager) MergedServiceProvider.GetService<IScoreManager>();
        _scoreManager.Init(scoreMultiplier);
        
        _pieceGeneratorObject = Resources.Load<PieceGenerator>("PieceGenerator");
        PieceGenerator generator = Instantiate(_pieceGeneratorObject);
        generator.Init(_defaultMessageBus);
        _defaultPieceGenerator = generator;

        _defaultMessageBus.Subscribe(MessageBus.Topic.GAME_END, this);
		_defaultMessageBus.Subscribe(MessageBus.Topic.GAME_PAUSE, this);
		_defaultMessageBus.Subscribe(MessageBus.Topic.GAME_RESTART, this);
		_defaultMessageBus.Subscribe(MessageBus.Topic.GAME_GO_HOME, this);
        
        _defaultMessageBus.Subscribe(MessageBus.Topic.TUTORIAL_END, this);
        _defaultMessageBus.Subscribe(MessageBus.Topic.BLOCKS_MERGE, this);
		_defaultMessageBus.Subscribe(MessageBus.Topic.PIECE_ROTATE, this);
		_defaultMessageBus.Subscribe(MessageBus.Topic.BOOSTER_PIECE_REPLACE, this);
        _defaultMessageBus.Subscribe(MessageBus.Topic.PIECE_PLACE, this);

        // Board and tray are initialised only after all subscriptions so no early event is missed.
        board.Init(_defaultMessageBus);
        board.pieceTray.Init(_defaultPieceGenerator, _defaultMessageBus);
        _tutorialEngine = new TutorialEngine(this, _defaultMessageBus, maskComponent, inGameMenu);

        ServiceLocator.GetAdvertising().ShowBanner();

        // Creates the pause hook only once; the static flag keeps restarts from adding another.
        if (!PauseFixer.isInitialized) {
            GameObject pauseFixerGameObject = new GameObject("Pause Fixer");
            pauseFixerGameObject.AddComponent<PauseFixer>();
        }

        // Unsubscribed in OnDestroy, otherwise the static event would keep this destroyed scene
        // alive.
        PauseFixer.OnAppPause += OnAppPause;
    }

    void Start() {
        // Multi-touch causes basically all of our problems. Most devices support 10 multi touches and are capable of registering
        // movements. Since this is a turn-based game, everything is thrown out the window as long as multiple touches are not disabled.
        Input.multiTouchEnabled = false;

        ServiceLocator.GetAnalytics().TrackEvent("start");
        inGameMenu.replacePieceBoosterPriceText.text = GetCostForReplaceBooster().ToString();

        // Stored counter starts at 1, so the notification service registers from the second game
        // start onward.
        if (ServiceLocator.GetDB().GetInt(GAME_START_COUNT_KEY, 1) >= 2) {
            ServiceLocator.GetNotification().RegisterNotificationService();
        } else {
            ServiceLocator.GetDB().SetInt(GAME_START_COUNT_KEY, ServiceLocator.GetDB().GetInt(GAME_START_COUNT_KEY, 1) + 1, saveInstantly: true);
        }

        StartCoroutine(WaitForBoosterHelpText(boosterHelpTextDelay));
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape) && LoadingCircle.isVisible == false) {
            menuManager.HandleBackButton();
        }
    }

    void OnDestroy() {
        PauseFixer.OnAppPause -= OnAppPause;
        MergedServiceProvider.UnBind<DataTracker>();
        MergedConfig.DestroyGame();
        // Restores time scale in case the scene is left while paused.
        Time.timeScale = 1;
    }

    #region Game Flow Handling

    private void PresentGameOverMenu(int coinsEarned, bool animateCircles) {
        var gameOverMenu = menuManager.PresentMenu(MenuType.GameOver) as GameOverMenu;
        gameOverMenu.score = (int)_scoreManager.finalScore;
        gameOverMenu.merge = _scoreManager.merges;
        gameOverMenu.coin = coinsEarned;
        gameOverMenu.animateCircles = animateCircles;
    }

    /// <summary>
    /// coinsEarned goes to the popup and may change there; rawCoins is what the analytics event
    /// reports.
    /// </summary>
    private void PresentRewardedVideoPopup(int coinsEarned, int rawCoins) {
        var videoPopup = menuManager.PresentMenu(MenuType.RewardedVideo) as RewardedVideoMenu;
        videoPopup.coinsEarned = coinsEarned;
        videoPopup.onClose = popup => {
            PresentGameOverMenu(popup.coinsEarned, false);

            if (popup.didWatchVideoAD) {
                SendGameOverEvent("gameoverRewarded", rawCoins, didLoadVideo: true, didWatchRewardedVideo: popup.didWatchVideoAD);
            } else {
                SendGameOverEvent("gameover", rawCoins, didLoadVideo: true, didWatchRewardedVideo: popup.didWatchVideoAD);
            }
        };
    }
    
    private void SaveHighScore() {
        long finalScore = _scoreManager.finalScore;
        ServiceLocator.GetHighScore().NewScore(finalScore);
    }

    private void RewardCoins(int coins) {
        ServiceLocator.GetFinance().Reward(Reason.SCORE_REWARD, coins);
    }

    private void HidePieceTray() {
        board.pieceTray.gameObject.SetActive(false);
    }
    
    private void PauseGame() {
        // A pause request while another menu is open is ignored.
        if (menuManager.activeMenu != menuManager.rootMenu) {
            // We are in another menu. So we should not display the pause menu.
            return;
        }

        if (board.pieceTray.pieces.Count > 0) {
            // Cancels an in-progress drag so the piece is not left mid-drop behind the pause menu.
            board.pieceTray.pieces[0].CancelDrop();
            inputManager.isEnabled = false;
        }
        
        menuManager.PresentMenu(MenuType.Pause);
    }

    private void EndGame() {
        // A negative timer keeps the swap booster hint from showing after the game ends.
        boosterHelpTextTimer = -1f;
        ServiceLocator.GetAdvertising().HideBanner();
        inputManager.isEnabled = false;
        HidePieceTray();

        var coinEarned = _scoreManager.coins;

        // With no video available the event is sent now; otherwise it is sent when the popup
        // closes.
        if (ServiceLocator.GetVideoAD().isAvailable) {
            PresentRewardedVideoPopup(coinEarned, coinEarned);
        } else {
            PresentGameOverMenu(coinEarned, animateCircles: true);
            SendGameOverEvent("gameover", coinEarned);
        }

        SaveHighScore();
        // Coins are granted at their base amount before the popup result is known.
        RewardCoins(coinEarned);
        didGameFinish = true;
    }

    private void RestartGame() {
        // Input stays off until the new scene loads, which blocks repeat restart taps.
        EventSystem.current.enabled = false; // Make the event system disabled in order to prevent the third touch/click.
        _isRestarting = true; // Disregard the onApplicationQuit call after this function is called.
        SaveHighScore();
        ServiceLocator.GetAdvertising().HideBanner();
		SceneManager.LoadScene(1);
    }

    private void GoHome() {
        EventSystem.current.enabled = false; // Make the event system disabled in order to prevent the third touch/click.
        SaveHighScore();
        
        // Only an unfinished game is saved when going home.
        if (!didGameFinish && CanSaveGame()) {
            SaveGame();
        }

        ServiceLocator.GetAdvertising().HideBanner();

        // Attached outside this object, since this scene's objects are destroyed during the load.
        SceneAttachment.AttachCoroutine(LoadLevel(0, () => {
            // You can handle data transfer between game and home scene over here.
        }));
    }

    private IEnumerator LoadLevel(int index, Action work) {
		AsyncOperation async = SceneManager.LoadSceneAsync(index);
        yield return async;
        // One extra frame so the new scene's Start methods run before work.
        yield return null; // Skip one frame to give MonoBehaviours the chance to execute their Start methods.
        work();
    }

    private void SendGameOverEvent(string type, int coins, bool didLoadVideo = false, bool didWatchRewardedVideo = false) {
        ServiceLocator.GetAnalytics().TrackEvent(type, new Dictionary<string, string> {
            {"score", _scoreManager.finalScore.ToString()},
            {"duration", _dataTracker.duration.ToString()},
            {"blocks_placed", _dataTracker.blocksPlaced.ToString()},
            {"moves_count", _dataTracker.moveCount.ToString()},
            {"word_count", _scoreManager.merges.ToString()},
            {"coin_won", coins.ToString()},
            {"booster_piece_replace_count", _dataTracker.usedReplacePieceBooster.ToString()},
            {"rotate_count", _dataTracker.rotationCount.ToString()},
            {"video_double_coin", didWatchRewardedVideo ? "true" : "false"},
            {"video_loaded", didLoadVideo ? "true" : "false"}
        });
    }
    
    /// <summary>
    /// Performs the given work after a duration that does not rely on Time.timeScale.
    /// 
    /// This is useful for performing work right after Time.timeScale = 0.
    /// Because when timeScale is equal to zero some API usages such as yield return new WaitForSeconds(time) won't work. 
    /// </summary>
    private IEnumerator PerformAfterUnscaled(float duration, Action work) {
        float timeElapsed = 0;
        while (timeElapsed < duration) {
            timeElapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        
        work();
    }

    #endregion

    public void OnEvent(MessageBus.Event anEvent) {
        switch (anEvent.topic) {
            case MessageBus.Topic.GAME_END:
                EndGame();
                break;
            case MessageBus.Topic.GAME_PAUSE:
                PauseGame();
                break;
            case MessageBus.Topic.GAME_RESTART:
                RestartGame();
                break;
			case MessageBus.Topic.GAME_GO_HOME:
				GoHome(); 
                break;
            case MessageBus.Topic.TUTORIAL_END:
                board.pieceTray.pieceGenerator = _defaultPieceGenerator;
                inGameMenu.replacePieceBoosterButton.interactable = true;
                ServiceLocator.GetAdvertising().ShowBanner();
                break;
            case MessageBus.Topic.PIECE_PLACE:
                // Any placement restarts the idle count for the swap booster hint.
                boosterHelpTextTimer = 0; // Start timer
                break;
            default:
                break;
        }
    }

    #region Button Handling

    /// <summary>
    /// Notifies the ui when the player wants to use the booster
    /// </summary>
    public void OnReplacePieceBooster() {
        // Ignored when the tray is empty or a menu covers the game.
        if (board.pieceTray.pieces.Count <= 0 || menuManager.activeMenu != menuManager.rootMenu) {
            return;
        }

        _dataTracker.replacePieceBoosterClick++;
        
        if (HasBalanceForReplaceBooster()) {
            // The button stays off until the purchase fails or the swap finishes, which stops
            // double purchases.
            inGameMenu.replacePieceBoosterButton.interactable = false;
            ServiceLocator.GetFinance().Purchase(Item.REPLACE_PIECE_BOOSTER, GetCostForReplaceBooster(), onPurchaseCompleted: () => {
                ChangePieceAction action = new ChangePieceAction(board.pieceTray);
                action.callback = () => {
                    // Refreshes the price after the swap, since each use raises it.
                    inGameMenu.replacePieceBoosterPriceText.text = GetCostForReplaceBooster().ToString();
                    inGameMenu.replacePieceBoosterButton.interactable = true;
                };
                StartCoroutine(action.Execute());
            }, onPurchaseFailed: () => {
                inGameMenu.replacePieceBoosterButton.interactable = true;
            });
        }
    }

    #endregion

    private bool HasBalanceForReplaceBooster() {
        return ServiceLocator.GetFinance().HasBalanceFor(GetCostForReplaceBooster());
    }

    private int GetCostForReplaceBooster() {
        int basePrice = Cost.GetCost(Item.REPLACE_PIECE_BOOSTER);

        // The price grows by 50 per use this session, for example base 100 after two uses costs
        // 200.
        return basePrice + _dataTracker.usedReplacePieceBooster * 50;
    }

    #region Save/Load State Mechanism

    private void LoadSavedGame(GameData gameState) {
        board.LoadState(gameState);
        _scoreManager.LoadState(gameState);
        _dataTracker.LoadState(gameState);
    }

    /// <summary>
    /// Game is savable only until EndGame sets didGameFinish.
    /// </summary>
    private bool CanSaveGame() {
        if (didGameFinish) { return false; }
        return true;
    }

    private void SaveGame() {
    }

    #endregion

    private void OnAppPause(bool isPaused) {
        // Skipped while restarting, since RestartGame has already saved the high score.
        if (isPaused && !_isRestarting) {
            SaveHighScore();

            // We are trying to pause the app not because the player exited to the home menu or anything but
            // due to some ad popping up, or a call, or alarm, or maybe even FPS dip during the gameplay. So save the state for later restoration.
            // This isn't requested by the owners yet, but may be in future.
            if (CanSaveGame()) {
                SaveGame();
            }
        }
    }

    void OnApplicationQuit() {
        SaveHighScore();

        // We are trying to quit the game during game play not because the player exited to the home menu. So save the state for later restoration.
        // This isn't requested by the owners yet, but may be in future.
        if (CanSaveGame()) {
            SaveGame();
        }
    }

    /// <summary>
    /// Self-rescheduling per-frame loop; a negative timer means not counting.
    /// </summary>
    private IEnumerator WaitForBoosterHelpText(float seconds) {
        yield return null;
        if (boosterHelpTextTimer >= 0) {
            // Counts scaled time, so the hint timer stops while the game is paused.
            boosterHelpTextTimer += Time.deltaTime;
        }

        if (boosterHelpTextTimer >= seconds) {
            // Range is 0 to 10 inclusive, so values 6 to 10 show the hint about 5 times in 11.
            int random = UnityEngine.Random.Range(0, 11);

            if (random > 5) {
                FloatingTextManager.CreateFloatingText(text: ServiceLocator.GetLocalization().GetString(LocalizationKeys.TAP_TO_SWAP_PIECES), position: inGameMenu.replacePieceBoosterButton.gameObject.transform.position + Vector3.up * 3.95f + Vector3.right * 1.25f, 
                    fontSize: 40, textColor: Color.white, raiseDistance: boosterHelpTextDuration, textAnchor: TextAnchor.MiddleLeft, toast: inGameMenu.transform.parent.gameObject);
            }
            // One check per idle period; the next placement resets the timer to 0.
            boosterHelpTextTimer = -1;
        }

        // Each frame starts a new coroutine, and this runs until the object is destroyed.
        StartCoroutine(WaitForBoosterHelpText(seconds));
    }
}
