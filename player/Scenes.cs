using GridSystem;
using InputSystem;
using MenuSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

namespace Player
{
    /// <summary>
    /// The two scenes as code: each creates the scene's objects in the scene's order and sets
    /// their fields and button bindings as the scene file would.
    /// </summary>
    public static class Scenes
    {
        public const int menuScene = 0;
        public const int gameScene = 1;

        public static void Register()
        {
            Engine.RegisterScene(menuScene, BuildMenu);
            Engine.RegisterScene(gameScene, BuildGame);
        }

        private static void BuildMenu()
        {
            MainCamera();
            new GameObject("eventSystem").AddComponent<EventSystem>();

            GameObject canvas = Canvas();
            Main main = canvas.AddComponent<Main>();
            MenuManager menuManager = canvas.AddComponent<MenuManager>();
            main.menuManager = menuManager;

            MainMenu mainMenu = Menu<MainMenu>(canvas, "mainMenu", MenuType.MainMenu, false);
            GameAssets.Set(menuManager, "_rootMenu", mainMenu);
            mainMenu.highScoreText = Label(mainMenu.gameObject, "highScore");
            mainMenu.coinText = Label(mainMenu.gameObject, "coins");
            NewButton(mainMenu.gameObject, "play", mainMenu.OnPlay);
            NewButton(mainMenu.gameObject, "store", mainMenu.OnStore);
            Button settingsButton = NewButton(mainMenu.gameObject, "settings", mainMenu.OnSettings);

            SettingsMenu settings = Menu<SettingsMenu>(canvas, "settingsMenu", MenuType.Settings, true);
            settings.initiatingRect = settingsButton.GetComponent<RectTransform>();
            settings.content = UI(settings.gameObject, "content").GetComponent<RectTransform>();
            GameObject content = settings.content.gameObject;
            settings.soundSprites = Toggle();
            settings.notificationSprites = Toggle();
            settings.soundButton = NewButton(content, "sound", settings.OnSoundToogle);
            settings.notificationButton = NewButton(content, "notifications", settings.OnNotificationToggle);
            NewButton(content, "contact", settings.OnContact);
            NewButton(content, "facebook", settings.OnFacebook);
            NewButton(content, "twitter", settings.OnTwitter);
            NewButton(content, "language", settings.OnChangeLanguage);
            NewButton(content, "about", settings.OnAboutUs);
            NewButton(content, "close", settings.OnClose);

            LanguageMenu language = Menu<LanguageMenu>(canvas, "languageMenu", MenuType.Language, true);
            GameObject languagePanel = Panel(language);
            language.languageButtonPrefab = GameAssets.languageButton;
            language.scrollRect = UI(languagePanel, "list").AddComponent<ScrollRect>();
            language.content = UI(language.scrollRect.gameObject, "content").GetComponent<RectTransform>();
            NewButton(languagePanel, "close", language.OnClose);

            AboutUsPanel aboutUs = Menu<AboutUsPanel>(canvas, "aboutUs", MenuType.AboutUs, false);
            aboutUs.TextContainer = UI(aboutUs.gameObject, "text");
            aboutUs.SlidingText = Label(aboutUs.TextContainer, "title", "About us").gameObject;
            // AboutUsPanel binds its close button itself.
            aboutUs.CloseButton = NewButton(aboutUs.gameObject, "close", null);

            Panel(Menu<Popup>(canvas, "store", MenuType.Store, true));

            AudioManager(canvas);
        }

        private static void BuildGame()
        {
            Camera camera = MainCamera();
            new GameObject("eventSystem").AddComponent<EventSystem>();

            GameObject gameObject = new GameObject("game");
            Game game = gameObject.AddComponent<Game>();
            gameObject.AddComponent<DataTracker>();
            game.scoreMultiplier = 1;

            InputManager inputManager = new GameObject("inputManager").AddComponent<InputManager>();
            inputManager.camera = camera;
            inputManager.raycastDistance = 100;
            game.inputManager = inputManager;

            // The grid is laid out round the world origin, the tray below it.
            Board board = new GameObject("board").AddComponent<Board>();
            board.gridSize = 5;
            board.cubeSize = GameAssets.cubeSize;
            board.spacing = GameAssets.spacing;
            board.grid = GameAssets.Child(board.gameObject, "grid").AddComponent<Grid>();
            board.pieceTray = GameAssets.Child(board.gameObject, "pieceTray").AddComponent<PieceTray>();
            board.pieceTray.transform.position = new Vector3(0, -7, 0);
            GameObject rotateHint = GameAssets.Child(board.pieceTray.gameObject, "rotateHint");
            board.pieceTray.rotateCircleSpriteRenderer = rotateHint.AddComponent<SpriteRenderer>();
            board.pieceTray.rotateCircleAnimator = rotateHint.AddComponent<Animator>();
            game.board = board;

            GameObject canvas = Canvas();
            MenuManager menuManager = canvas.AddComponent<MenuManager>();
            game.menuManager = menuManager;

            InGameMenu inGame = Menu<InGameMenu>(canvas, "inGameMenu", MenuType.InGame, false);
            GameAssets.Set(menuManager, "_rootMenu", inGame);
            game.inGameMenu = inGame;
            inGame.scoreText = Label(inGame.gameObject, "score");
            inGame.highScoreText = Label(inGame.gameObject, "highScore");
            inGame.coinText = Label(inGame.gameObject, "coins");
            inGame.infoText = Label(inGame.gameObject, "word");
            NewButton(inGame.gameObject, "pause", inGame.OnPause);
            inGame.replacePieceBoosterButton = NewButton(inGame.gameObject, "booster", game.OnReplacePieceBooster);
            inGame.replacePieceBoosterPriceText = Label(inGame.gameObject, "boosterPrice");

            GameObject mask = UI(canvas, "mask");
            mask.AddComponent<Image>();
            game.maskComponent = mask.AddComponent<UIMaskComponent>();
            game.maskComponent.maskRendererPrefab = GameAssets.maskRenderer;
            mask.SetActive(false);

            PauseMenu pause = Menu<PauseMenu>(canvas, "pauseMenu", MenuType.Pause, true);
            pause.inputManager = inputManager;
            GameObject pausePanel = Panel(pause);
            pause.soundSprites = Toggle();
            pause.soundButton = NewButton(pausePanel, "sound", pause.OnSoundToggle);
            NewButton(pausePanel, "resume", pause.OnPlay);
            NewButton(pausePanel, "restart", pause.OnRestart);
            NewButton(pausePanel, "home", pause.OnHome);

            GameOverMenu gameOver = Menu<GameOverMenu>(canvas, "gameOverMenu", MenuType.GameOver, false);
            gameOver.feedbackText = Label(gameOver.gameObject, "feedback");
            gameOver.scoreText = Label(gameOver.gameObject, "score");
            gameOver.mergeCountText = Label(gameOver.gameObject, "words");
            gameOver.coinsGainedText = Label(gameOver.gameObject, "coins");
            gameOver.coinCircle = UI(gameOver.gameObject, "coinCircle").AddComponent<Image>();
            gameOver.mergeCircle = UI(gameOver.gameObject, "wordCircle").AddComponent<Image>();
            gameOver.shareOverlayPrefab = GameAssets.shareOverlay;
            gameOver.gridGO = board.grid.gameObject;
            NewButton(gameOver.gameObject, "home", gameOver.OnHome);
            NewButton(gameOver.gameObject, "restart", gameOver.OnRestart);
            NewButton(gameOver.gameObject, "share", gameOver.OnShare);
            // GameOverMenu has no handler for its watch button; it only sets whether it can be pressed.
            gameOver.watchAdButton = NewButton(gameOver.gameObject, "watch", null);

            RewardedVideoMenu video = Menu<RewardedVideoMenu>(canvas, "rewardedVideoMenu", MenuType.RewardedVideo, true);
            video.inputManager = inputManager;
            GameObject videoPanel = Panel(video);
            video.infoText = Label(videoPanel, "info");
            video.coinText = Label(videoPanel, "coins");
            video.coinCircle = UI(videoPanel, "coinCircle").AddComponent<Image>();
            video.watchButton = NewButton(videoPanel, "watch", video.OnWatch);
            video.closeButton = NewButton(videoPanel, "close", video.OnClose);
            video.acceptButton = NewButton(videoPanel, "accept", video.OnClose);
            video.acceptButton.gameObject.SetActive(false);

            AudioManager(canvas);
        }

        private static Camera MainCamera()
        {
            GameObject go = new GameObject("MainCamera");
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 0, -10);
            Camera camera = go.AddComponent<Camera>();
            camera.orthographicSize = 10;
            return camera;
        }

        private static GameObject Canvas()
        {
            GameObject canvas = UI(null, "canvas");
            canvas.AddComponent<Canvas>();
            return canvas;
        }

        private static void AudioManager(GameObject canvas)
        {
            new GameObject("audioManager").AddComponent<AudioManager>().canvases = new[] { canvas.GetComponent<Canvas>() };
        }

        /// <summary>
        /// A menu under the canvas; all but the root start inactive.
        /// </summary>
        private static T Menu<T>(GameObject canvas, string name, MenuType type, bool isOverlay) where T : Menu
        {
            T menu = UI(canvas, name).AddComponent<T>();
            GameAssets.Set(menu, "_type", type);
            GameAssets.Set(menu, "_isOverlay", isOverlay);
            if (type != MenuType.MainMenu && type != MenuType.InGame)
            {
                menu.gameObject.SetActive(false);
            }
            return menu;
        }

        /// <summary>
        /// The inner panel a Popup slides in.
        /// </summary>
        private static GameObject Panel(Popup popup)
        {
            popup.innerPanel = UI(popup.gameObject, "panel").GetComponent<RectTransform>();
            return popup.innerPanel.gameObject;
        }

        private static GameObject UI(GameObject parent, string name)
        {
            GameObject go = parent != null ? GameAssets.Child(parent, name) : new GameObject(name);
            go.AddComponent<RectTransform>();
            return go;
        }

        private static Text Label(GameObject parent, string name, string text = "")
        {
            Text label = UI(parent, name).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// A button with its icon as first child, bound to onClick as the scene binds it.
        /// </summary>
        private static Button NewButton(GameObject parent, string name, UnityAction onClick)
        {
            GameObject go = UI(parent, name);
            UI(go, "icon").AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        private static ToggleSprites Toggle()
        {
            return new ToggleSprites { onSprite = GameAssets.Blank("on"), offSprite = GameAssets.Blank("off") };
        }
    }
}
