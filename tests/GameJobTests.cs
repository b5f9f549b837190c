/*
 * Drives the game scene through the phone's text commands, then checks what it printed and what
 * the services hold. Screen text is picked apart by Line and Rows: Line finds a menu's line, and
 * Rows finds the five board rows. Play, Letters and EndGame set up play: they skip the tutorial,
 * fix the tray piece's letters and turn, and run a board into a lost game. PhoneOutput captures
 * the console lines the phone writes during Run. Board and tray are looked up again on every use,
 * so they follow the board and the piece after a drop, a booster or a restart.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Storage;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Data;
using SavedBlock = Assets.Scripts.Game.Data.BlockData;
using Player;
using UnityStandIn;
using Xunit;

/// <summary>
/// What the phone printed ("[phone] ..." lines) while commands ran.
/// </summary>
internal static class PhoneOutput
{
    public static string Of(Phone phone, params string[] commands)
    {
        // Console.Out is swapped for a StringWriter and restored in finally, so a failing command
        // cannot leave later output captured.
        TextWriter screen = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            foreach (string command in commands)
            {
                phone.Run(command);
            }
        }
        finally
        {
            Console.SetOut(screen);
        }
        return printed.ToString();
    }
}

/// <summary>
/// One test for each job of the game scene, through the start's commands.
/// </summary>
public class GameJobTests : PhoneTest
{
    /// <summary>
    /// Found again on each use, so every use sees the Board present at that moment.
    /// </summary>
    private static Board board { get { return UnityEngine.Object.FindObjectOfType<Board>(); } }
    /// <summary>
    /// A drop or a booster replaces this piece, so comparing references shows whether the piece was
    /// kept.
    /// </summary>
    private static Piece tray { get { return (Piece)board.pieceTray.pieces[0]; } }

    private void Play()
    {
        SkipTutorial();
        phone.Run("click play");
    }

    /// <summary>
    /// Gives the tray piece these letters (1 point each) and turns it to lie across, its first
    /// block at the left.
    /// </summary>
    private void Letters(BlockType first, BlockType second)
    {
        // Each tap sets rotation to (rotation + 270) % 360, so 90 reaches 0 in one tap and 270 in
        // three (270, 180, 90, 0). The bound of four stops the loop if it never does, and the
        // assertion then fails.
        for (int i = 0; i < 4 && tray.rotation != 0; i++)
        {
            phone.Run("tap");
        }
        Assert.Equal(0, tray.rotation);
        tray.blocks[0].SetType(first, 1);
        tray.blocks[1].SetType(second, 1);
    }

    private string Line(string menu)
    {
        // Gives "" when no line starts with the menu name, which the tests use to show that a menu
        // is closed.
        return Screen().Split('\n').FirstOrDefault(l => l.StartsWith(menu)) ?? "";
    }

    private string[] Rows()
    {
        // Board rows are the lines indented by two spaces; once trimmed, each reads as five cells,
        // such as ". . . Q Z".
        return Screen().Split('\n').Where(l => l.StartsWith("  ")).Select(l => l.Trim()).ToArray();
    }

    /// <summary>
    /// Fills the board with Z but the first four cells of row 0, spells CAT there (3 points), then
    /// drops Q Q, which leaves one free cell: nothing fits any more.
    /// </summary>
    private void EndGame()
    {
        // Indexes 4 to 24 in reading order fill (4,0) and all of rows 1 to 4, leaving (0,0) to
        // (3,0) free; for example, i = 9 gives (4,1).
        SavedBlock[] fill = Enumerable.Range(4, 21)
            .Select(i => new SavedBlock { position = new IntVector2(i % 5, i / 5), type = BlockType.Z }).ToArray();
        // The loaded game data holds only the board.
        board.LoadState(new GameData { board = new BoardData { blockData = fill } });
        Letters(BlockType.C, BlockType.A);
        phone.Run("drop 0 0");
        Letters(BlockType.T, BlockType.Q);
        phone.Run("drop 2 0");
        // CAT at (0,0) to (2,0) is scored and removed, leaving Q and the loaded Z. The final Q Q
        // then fills (0,0) and (1,0).
        Assert.Equal(". . . Q Z", Rows()[0]);
        Letters(BlockType.Q, BlockType.Q);
        phone.Run("drop 0 0");
    }

    [Fact]
    public void PlayOpensTheGame()
    {
        // No SkipTutorial here; the score and five rows show on the first game's board too.
        phone.Run("click play");
        string screen = Screen();
        Assert.StartsWith("== game ==", screen);
        Assert.Contains("inGameMenu  score: 0", screen);
        Assert.Contains("tray: ", screen);
        Assert.Equal(5, Rows().Length);
    }

    [Fact]
    public void TapTurnsThePiece()
    {
        Play();
        int rotation = tray.rotation;
        bool across = Screen().Contains(" across, ");
        phone.Run("tap");
        // Each tap turns the piece back by 90 degrees: 0 becomes 270, and 270 becomes 180.
        Assert.Equal((rotation + 270) % 360, tray.rotation);
        // The printed tray text gains or loses " across, " with every turn.
        Assert.Equal(!across, Screen().Contains(" across, "));
    }

    [Fact]
    public void DropPlacesThePieceAndOffTheBoardBringsItBack()
    {
        Play();
        Letters(BlockType.Q, BlockType.Z);
        Piece piece = tray;
        UnityEngine.Vector3 home = piece.transform.position;

        // The second block would be right of the last column.
        phone.Run("drop 4 0");
        Assert.Same(piece, tray);
        Assert.Equal(home, piece.transform.position);
        Assert.All(Rows(), row => Assert.Equal(". . . . .", row));

        phone.Run("drop 3 1");
        // Q lands on (3,1) and Z on (4,1), and the tray then holds a new piece.
        Assert.Equal(". . . Q Z", Rows()[1]);
        Assert.NotSame(piece, tray);
    }

    [Fact]
    public void AWordScoresPointsAndCoinsShowsInTheHudAndLeavesTheBoard()
    {
        Play();
        Letters(BlockType.C, BlockType.A);
        phone.Run("drop 0 0");
        Letters(BlockType.T, BlockType.Q);
        // Only the T is worth 4, so CAT scores 1 + 1 + 4 = 6, and the coins equal that score.
        tray.blocks[0].SetType(BlockType.T, 4);
        phone.Run("drop 2 0");

        Assert.Contains("score: 6  highScore: 0  coins: 0  word: CAT", Line("inGameMenu"));
        // The word's three cells are cleared, while Q, which is in no word, stays.
        Assert.Equal(". . . Q .", Rows()[0]);
        Assert.Equal(6, ((ScoreManager)MergedServiceProvider.GetService<IScoreManager>()).coins);
    }

    [Fact]
    public void TheGameEndsWhenNothingFitsWithTheVideoPopupThatDoublesTheCoins()
    {
        Play();
        EndGame();
        Assert.False(board.pieceTray.gameObject.activeInHierarchy);
        // CAT's 3 points give 3 coins. The popup shows them with both choices, and the tray is
        // hidden.
        Assert.Contains("coins: 3  [watch]  [close]", Line("rewardedVideoMenu"));
        Assert.Equal(3, ServiceLocator.GetFinance().GetBalance());

        Assert.Contains("[phone] rewarded video plays", PhoneOutput.Of(phone, "click watch"));
        // Watching doubles the coins, so 3 becomes 6 both in the popup and in the balance.
        Assert.Contains("coins: 6  [accept]", Line("rewardedVideoMenu"));
        Assert.Equal(6, ServiceLocator.GetFinance().GetBalance());

        phone.Run("click accept");
        Assert.Equal("", Line("rewardedVideoMenu"));
        // The game-over line shows the final score, the one word and the doubled coins. The high
        // score takes the 3.
        Assert.Contains("score: 3  words: 1  coins: 6  [home]  [restart]  [share]", Line("gameOverMenu"));
        Assert.Equal(3, ServiceLocator.GetHighScore().GetHighScore());

        // Shown again, the popup offers the video again.
        UnityEngine.Object.FindObjectOfType<Game>().menuManager.PresentMenu(MenuSystem.MenuType.RewardedVideo);
        phone.Run("wait 1");
        Assert.EndsWith("[watch]  [close]", Line("rewardedVideoMenu"));
    }

    [Fact]
    public void GameOverRestartsAndGoesHome()
    {
        Play();
        EndGame();
        // Closing declines the video, so each of these games keeps 3 coins.
        phone.Run("click close");
        phone.Run("click restart");
        Assert.Equal("", Line("gameOverMenu"));
        Assert.Contains("inGameMenu  score: 0", Screen());
        Assert.All(Rows(), row => Assert.Equal(". . . . .", row));

        // EndGame runs on the restarted board, which is looked up afresh.
        EndGame();
        phone.Run("click close");
        phone.Run("click home");
        Assert.StartsWith("== menu ==", Screen());
        // Two games at 3 coins each give 6, and the high score stays 3.
        Assert.Contains("highScore: 3  coins: 6", Line("mainMenu"));
    }

    [Fact]
    public void ShareOpensTheShareSheet()
    {
        Play();
        EndGame();
        phone.Run("click close");
        Assert.Contains("[phone] share sheet: image 865x445", PhoneOutput.Of(phone, "click share"));
    }

    [Fact]
    public void PauseMenuTogglesSoundResumesRestartsAndGoesHome()
    {
        Play();
        Letters(BlockType.Q, BlockType.Z);
        // This drop leaves Q Z in row 0, so after the restart below, an empty row 0 shows that the
        // board was cleared.
        phone.Run("drop 0 0");
        phone.Run("click pause");
        Assert.Contains("pauseMenu  [sound: on]  [resume]  [restart]  [home]", Screen());
        // Game time stops while paused and returns to 1 on resume.
        Assert.Equal(0f, UnityEngine.Time.timeScale);

        phone.Run("click sound");
        Assert.Contains("[sound: off]", Line("pauseMenu"));
        // The sound button flips the SFX setting, and its label follows.
        Assert.False(ServiceLocator.GetSettings().GetSettingBool(SettingsType.SFX));

        phone.Run("click resume");
        Assert.Equal("", Line("pauseMenu"));
        Assert.Equal(1f, UnityEngine.Time.timeScale);

        phone.Run("click pause");
        phone.Run("click restart");
        Assert.Equal("", Line("pauseMenu"));
        Assert.Equal(". . . . .", Rows()[0]);

        phone.Run("click pause");
        phone.Run("click home");
        Assert.StartsWith("== menu ==", Screen());
    }

    [Fact]
    public void BoosterSwapsThePieceRaisesItsPriceAndNeedsTheCoins()
    {
        // With 250 coins, the first swap costs 100 (250 to 150) and raises the price to 150. The
        // second swap costs 150 (150 to 0) and raises the price to 200.
        ServiceLocator.GetFinance().Reward(com.brataren.tentenworld.finance.transactions.Reason.SCORE_REWARD, 250);
        Play();
        Piece piece = tray;
        phone.Run("click booster");
        Assert.NotSame(piece, tray);
        Assert.Contains("coins: 150  boosterPrice: 150  [pause]  [booster]", Line("inGameMenu"));

        phone.Run("click booster");
        Assert.Contains("coins: 0  boosterPrice: 200", Line("inGameMenu"));

        piece = tray;
        // With 0 coins against a price of 200, the booster does nothing: the piece, the price and
        // the coins are unchanged.
        phone.Run("click booster");
        Assert.Same(piece, tray);
        Assert.Contains("coins: 0  boosterPrice: 200  [pause]  [booster]", Line("inGameMenu"));
    }

    [Fact]
    public void TheFirstGamesTutorialRunsToItsEndAndIsNotShownAgain()
    {
        // Without SkipTutorial, the first game opens on the tutorial board, whose row 2 has cells
        // marked "-", with a C A piece lying across.
        phone.Run("click play");
        Assert.Equal("- . . - -", Rows()[2]);
        Assert.Contains("tray: C A across", Screen());
        phone.Run("drop 1 2");
        // The drop is refused at this step. After a tap, the drop at (3,2) spells CAT, and every
        // "-" cell is gone.
        Assert.Contains("cannot be dragged yet", Screen());
        phone.Run("tap");
        phone.Run("drop 3 2");
        Assert.Contains("word: CAT", Screen());
        Assert.DoesNotContain("-", string.Concat(Rows()));

        phone.Run("click pause");
        phone.Run("click home");
        phone.Run("click play");
        // A second play shows an empty board and a draggable piece.
        Assert.All(Rows(), row => Assert.Equal(". . . . .", row));
        Assert.True(tray.isDragEnabled);
    }

    [Fact]
    public void BoosterHintShowsAfterFourIdleSeconds()
    {
        // The hint shows 5 times in 11; this seed's draw shows it.
        UnityEngine.Random.InitState(1);
        Play();
        // At 3.5 seconds the hint is absent; one more second passes the four-second mark.
        phone.Run("wait 3.5");
        // The hint is matched with its quotes, as the screen prints it.
        string hint = "\"" + ServiceLocator.GetLocalization().GetString(LocalizationKeys.TAP_TO_SWAP_PIECES) + "\"";
        Assert.DoesNotContain(hint, Screen());
        phone.Run("wait 1");
        Assert.Contains(hint, Screen());
    }

    [Fact]
    public void NotificationsRegisterFromTheSecondGame()
    {
        NotificationProvider notification = (NotificationProvider)ServiceLocator.GetNotification();
        Play();
        Assert.False(notification.isRegistered);
        phone.Run("click pause");
        phone.Run("click home");
        phone.Run("click play");
        Assert.True(notification.isRegistered);
    }

    [Fact]
    public void HighScoreIsSavedWhenTheAppGoesToTheBackground()
    {
        Play();
        Letters(BlockType.C, BlockType.A);
        phone.Run("drop 0 0");
        Letters(BlockType.T, BlockType.Q);
        phone.Run("drop 2 0");
        // The word's 3 points raise the score but not yet the high score shown.
        Assert.Contains("highScore: 0", Line("inGameMenu"));

        // After the app goes to the background, the HUD shows the new high score. A new
        // EncryptedStorage with the same key and IV then reads it from what was stored.
        phone.Run("background");
        Assert.Contains("highScore: 3", Line("inGameMenu"));
        EncryptedStorage saved = new EncryptedStorage(Config.STORAGE_KEY, Config.STORAGE_IV);
        // Awake is called by hand before GetInt, since this storage is made with new outside the
        // scene.
        saved.Awake();
        Assert.Equal(3, saved.GetInt("high_score"));
    }

    [Fact]
    public void BannerShowsInTheGameAndHidesAtHome()
    {
        Assert.Contains("[phone] banner shown", PhoneOutput.Of(phone, "click play"));
        // Pause and home are captured in one call, so the hiding is checked across the pair.
        Assert.Contains("[phone] banner hidden", PhoneOutput.Of(phone, "click pause", "click home"));
    }

    [Fact]
    public void AnalyticsEventsAreSent()
    {
        // The list is cleared, so index 0 is the start event of this test's game.
        GramAnalytics.GA.sent.Clear();
        Play();
        EndGame();
        phone.Run("click close");
        Assert.StartsWith("event start {}", GramAnalytics.GA.sent[0]);
        string gameOver = GramAnalytics.GA.sent.Single(e => e.StartsWith("event gameover "));
        Assert.Contains("score=3", gameOver);
        // CAT gave 3 coins, and the popup was closed, so the video did not double them although it
        // had loaded.
        Assert.Contains("word_count=1, coin_won=3", gameOver);
        Assert.Contains("video_double_coin=false, video_loaded=true", gameOver);
    }
}
