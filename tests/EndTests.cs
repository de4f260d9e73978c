/*
 * Plays the game through Harness and Session commands to check how games end, are saved and are
 * replayed. It covers coin credit and doubling, per-mode best scores and leaderboards, the gift
 * check on a full board, saves per mode, and the recording and replay of match chains. Over and
 * Chain set up an ended Classic game and a one-drop chain. Read and Write handle the match and
 * save files with BinaryFormatter. Restarts pass only the data folder to Session.Start, because
 * Harness.Start would empty that folder and lose the files written before the quit.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class EndTests
{
    // A Classic game at the given score ends on a full board, the free unlock used.
    static GameManager Over(int score)
    {
        GameManager gm = Harness.Play();
        Harness.FullBoard();
        // A free gift unlock makes a full board show the gift tutor hand instead of ending the
        // game, as FullBoardEndsOnlyWithNoGiftToBeHad checks, so it is switched off here.
        gm.giftBoxController.giftUnlockIsFree = false;
        gm.score = score;
        // Cell (4, 4) is the one FullBoard leaves empty, so this drop fills the board.
        Session.Run("drag next 4 4");
        // In FullBoardEndsOnlyWithNoGiftToBeHad the game ends within 0.3 s and the popup comes 0.3
        // s after that, so one second covers both.
        Session.Run("wait 1");
        return gm;
    }

    // Row 0 matches when a ring of outer 1, inner 2 drops at (2, 0); its inner colour then
    // matches column 2 (a second round) and, with `third`, row 1 after that.
    static void Chain(bool four = false, bool third = false)
    {
        // When `four` or `third` is off, the rings at (4, 4) and (4, 3) take those places away
        // from the chain, so every variant has seven rings before the drop, the row count the
        // saved match must have.
        Harness.Board("0 0 R1/0", "1 0 R1/0", four ? "3 0 R1/0" : "4 4 R5/0", third ? "2 1 R2/3" : "2 1 R2/0", "2 2 R2/0",
            "1 1 R3/0", third ? "3 1 R3/0" : "4 3 R4/0");
        Harness.Next("R1/2");
        Session.Run("drag next 2 0");
    }

    static MatchSetup Read(string file)
    {
        using FileStream s = File.OpenRead(file);
        return (MatchSetup)new BinaryFormatter().Deserialize(s);
    }

    static DisplayScore ScoreScreen(GameManager gm) => gm.popupGameOver.GetComponent<DisplayScore>();

    [Fact]
    public void GameOverCreditsCoinsAndShowsTheScoreScreen()
    {
        GameManager gm = Over(1234);
        // Game over opens the double-coins offer first, and declining it brings up the score
        // screen.
        Assert.Equal("DoubleCoins", MenuController.instance.currentPopup);
        Session.Run("press DoubleCoinsNo");
        Assert.Equal("GameOver", MenuController.instance.currentPopup);
        // The final drop adds 3 to the 1234 set in Over, giving 1237. Nine percent of 1237 is
        // 111.33, shown as 111, and 611 - 111 leaves a balance of 500 before the credit.
        Assert.Equal(611, gm.totalCoinCount);
        Assert.Equal(1237, gm.maximumScore);
        Assert.Equal("1237", ScoreScreen(gm).currentScoreValue.text);
        Assert.Equal("111", ScoreScreen(gm).currentCoinsValue.text);
        Assert.Contains(gm.popupGameOver.GetComponent<MessageManager>().messageText.text, new[] { "Awesome!", "Superb!", "Wonderful!" });
        Assert.True(ScoreScreen(gm).highScoreBadge.activeSelf);
        Assert.False(File.Exists(SaveLoadManager.gameSaveFile));
    }

    [Fact]
    public void DoubleCoinsByRewardedAd()
    {
        GameManager gm = Over(1234);
        Session.Run("press DoubleCoinsYes");
        // The rewarded video is seen only through the engine log line. Accepting it credits the
        // coins twice: 611 + 111 = 722, with 222 shown.
        Assert.Contains("Ad shown: rewardedVideo", Engine.log);
        Assert.Equal("GameOver", MenuController.instance.currentPopup);
        Assert.Equal(722, gm.totalCoinCount);
        Assert.Equal("222", ScoreScreen(gm).currentCoinsValue.text);
    }

    [Fact]
    public void AGameLeftAndContinued()
    {
        GameManager gm = Harness.Play();
        Harness.Board("0 0 R1/0", "2 2 W0/0", "4 4 S0/0");
        gm.score = 300;
        Session.Run("drag next 1 3");
        Assert.True(File.Exists(SaveLoadManager.gameSaveFile));
        string before = Session.Run("show");
        Session.Run("quit");
        Session.Start(new[] { "--data", Harness.Data });
        Session.Run("press PlayClassic");
        Assert.Equal(before, Session.Run("show"));
    }

    [Fact]
    public void BestChainWatchedAndLeft()
    {
        Harness.Start();
        Session.Run("press PlayClassic");
        Session.Run("drag next 2 1");
        Session.Run("drag next 0 4");
        Harness.FullBoard();
        GameManager.instance.giftBoxController.giftUnlockIsFree = false;
        Session.Run("drag next 4 4");
        Session.Run("wait 1");
        Session.Run("press DoubleCoinsNo");
        Assert.True(ScoreScreen(GameManager.instance).watchBestMatchButton.activeSelf);
        // Both the last-game replay and the all-time replay must end at 91 points. Leaving the
        // replay returns to the main scene's home screen.
        Session.Run("press WatchBestMatch");
        Session.Run("wait 3");
        Assert.StartsWith("scene: BestMatchScene", Session.Run("show"));
        Assert.Equal(91, GameManager.instance.score);
        Session.Run("back");
        Assert.StartsWith("scene: MainScene", Session.Run("show"));
        Assert.True(GameManager.instance.home.activeSelf);
        Session.Run("press WatchAllTimeBestMatch");
        Session.Run("wait 3");
        Assert.Equal(91, GameManager.instance.score);
    }

    [Fact]
    public void CoinsAreNinePercentDoubledAndPlacedByDigits()
    {
        GameManager gm = Harness.Play();
        gm.score = 1234;
        gm.CalculateCoins();
        Assert.Equal(611, gm.totalCoinCount);
        gm.doubleCoins = true;
        gm.score = 60;
        // With doubling on, 60 points are worth 5 coins (5.4 rounded down) and the total rises by
        // 10. DoubleCoins then adds 10 again and leaves currentCoinCount at 10.
        gm.CalculateCoins();
        Assert.Equal(621, gm.totalCoinCount);
        gm.DoubleCoins();
        Assert.Equal(631, gm.totalCoinCount);
        Assert.Equal(10, gm.currentCoinCount);
        float icon = ScoreScreen(gm).coinIcon.bounds.size.x;
        // The shown count is doubled when the flag is set (10 shows "20"). The container's x is
        // measured in icon widths: -0.35 for two digits and -0.7 for one.
        foreach ((bool twice, int count, string shown, float x) in new[] { (true, 10, "20", -0.35f), (false, 5, "5", -0.7f) })
        {
            gm.doubleCoins = twice;
            gm.currentCoinCount = count;
            // Each case gets a fresh copy of the popup, activated and run for one 0.1 s frame, so
            // its text and position come from the values just set.
            GameObject screen = Object.Instantiate(gm.popupGameOver);
            screen.SetActive(true);
            DisplayScore ds = screen.GetComponent<DisplayScore>();
            Engine.Frame(0.1f);
            Assert.Equal(shown, ds.currentCoinsValue.text);
            Assert.Equal(x * icon, ds.coinCountContainer.transform.localPosition.x, 4);
        }
    }

    [Fact]
    public void BestScoreAndLeaderboardPerMode()
    {
        GameManager gm = Harness.Play();
        PlayGamesPlatform.Instance.Authenticate(null, false);
        gm.maximumScore = 500;
        gm.maximumArcadeScore = 800;
        // Each mode is tried below and above its own best (Classic 500, Arcade 800). Only 600 and
        // 900 set highScoreAchieved and replace that mode's best and its leaderboard entry.
        foreach ((GameMode mode, int score, bool best) in new[] { (GameMode.Classic, 400, false), (GameMode.Classic, 600, true),
            (GameMode.Arcade, 700, false), (GameMode.Arcade, 900, true) })
        {
            GameController.instance.gameMode = mode;
            gm.score = score;
            gm.highScoreAchieved = false;
            gm.CalculateMaximumScore();
            Assert.Equal(best, gm.highScoreAchieved);
        }
        Assert.Equal(600, gm.maximumScore);
        Assert.Equal(900, gm.maximumArcadeScore);
        Assert.Equal(600, PlayGamesPlatform.bestScores["YOUR_LEADERBOARD_ID"]);
        Assert.Equal(900, PlayGamesPlatform.bestScores["YOUR_ARCADE_LEADERBOARD_ID"]);
    }

    [Fact]
    public void FullBoardEndsOnlyWithNoGiftToBeHad()
    {
        GameManager gm = Harness.Play();
        GiftBoxController box = gm.giftBoxController;
        Harness.FullBoard();
        Session.Run("drag next 4 4");
        // With the unlock still free, filling the board shows the tutor hand, and once hidden the
        // hand stays hidden through the next second.
        Assert.True(box.tutorHand.activeSelf);
        box.tutorHand.SetActive(false);
        Session.Run("wait 1");
        Assert.False(box.tutorHand.activeSelf);
        box.giftUnlockIsFree = false;
        // While a gift is prepared the full board does not end the game. After RestartGiftCount
        // the game ends within 0.3 s, with no popup yet, and DoubleCoins follows 0.3 s later.
        gm.PrepareGift();
        Session.Run("wait 1");
        Assert.False(gm.gameEnded);
        box.RestartGiftCount();
        Session.Run("wait 0.3");
        Assert.True(gm.gameEnded);
        Assert.Null(MenuController.instance.currentPopup);
        Session.Run("wait 0.3");
        Assert.Equal("DoubleCoins", MenuController.instance.currentPopup);
    }

    [Fact]
    public void SavedGamesComeBackPerMode()
    {
        GameManager gm = Harness.Play();
        Harness.Board("0 0 R1/0", "2 2 W0/0", "4 4 S0/0", "3 1 C0/0", "1 3 B4/0");
        Harness.Next("B2/0");
        gm.giftBoxController.firstGift = false;
        gm.UpdateScore(497);
        Session.Run("tap giftbox");
        gm.trashPrice = 1000;
        gm.UpdateTrashPriceText();
        string classic = Session.Run("show");
        Session.Run("press OpenPopupPause");
        Session.Run("press OpenPopupHome");
        GameController.instance.tutorialArcadeCompleted = true;
        Session.Run("press PlayArcade");
        GameManager.instance.UpdateScore(100);
        string arcade = Session.Run("show");
        Session.Run("pause");
        Session.Run("quit");
        Session.Start(new[] { "--data", Harness.Data });
        Session.Run("press PlayClassic");
        Assert.Equal(classic, Session.Run("show"));
        Assert.Contains("trash: 1000  gift: 0.00 (", classic);
        Session.Run("press OpenPopupPause");
        Session.Run("press OpenPopupHome");
        Session.Run("press PlayArcade");
        Assert.Equal(arcade, Session.Run("show"));
    }

    static void Write(System.Action<SaveLoadManager.GameData> change)
    {
        SaveLoadManager.GameData data = new SaveLoadManager.GameData();
        change(data);
        using FileStream s = File.Create(SaveLoadManager.gameSaveFile);
        new BinaryFormatter().Serialize(s, data);
    }

    [Fact]
    public void UnloadableSavesAreDeletedAndOldRowsLoadRegular()
    {
        Harness.Play();
        SaveLoadManager.SetPlayerInfo();
        File.WriteAllText(SaveLoadManager.gameSaveFile, "broken");
        Assert.False(SaveLoadManager.LoadSavedGame());
        Assert.False(File.Exists(SaveLoadManager.gameSaveFile));
        // A save spoiled in any one of these ways (score 0, trash price 0, or no upcoming rings)
        // must be refused and deleted.
        foreach (System.Action<SaveLoadManager.GameData> spoil in new System.Action<SaveLoadManager.GameData>[] {
            d => d.score = 0, d => d.trashPrice = 0, d => d.savedUpcomingRing = null })
        {
            Write(spoil);
            Assert.False(SaveLoadManager.LoadSavedGame());
            Assert.False(File.Exists(SaveLoadManager.gameSaveFile));
        }
        // These rows have four columns (x, y, inner, outer) and no type, and they load as regular
        // rings. For example, {3, 3, 4, 5} shows as R5/4 at (3, 3). Upcoming rows 1 to 3 become
        // the three shown next rings, and row 0 is not shown.
        Write(d =>
        {
            d.score = 50;
            d.numberOfRingsOnBoard = 2;
            d.savedRing = new int[,] { { 1, 2, 0, 3 }, { 3, 3, 4, 5 } };
            d.savedUpcomingRing = new int[,] { { 0, 0, 0 }, { 1, 0, 2 }, { 2, 3, 4 }, { 3, 0, 1 } };
        });
        Session.Start(new[] { "--data", Harness.Data });
        Session.Run("press PlayClassic");
        string show = Session.Run("show");
        Assert.Contains("score: 50 ", show);
        Assert.Contains("\n3 .    .    .    R5/4 .\n2 .    R3/0 .    .    .\n", show);
        Assert.EndsWith("next: R2/0 R4/3 R1/0", show);
    }

    [Fact]
    public void PlayerInfoDefaultsOnFirstStartAndIsFixed()
    {
        Harness.Start();
        GameManager gm = GameManager.instance;
        GameController gc = GameController.instance;
        Assert.True(gc.firstGame && !gc.tutorialCompleted && gm.showAds && gm.giftBoxController.giftUnlockIsFree);
        Assert.Equal(2, gm.allTimeBestMatchCount);
        gm.totalCoinCount = 777;
        gm.allTimeBestMatchCount = 1;
        gc.firstGame = false;
        SaveLoadManager.SetPlayerInfo();
        File.WriteAllText(SaveLoadManager.allTimeBestMatchFile, "");
        Session.Start(new[] { "--data", Harness.Data });
        // After the restart the 777 coins are kept, yet the best-match count is 2 again and
        // firstGame is true again, whatever was set before the save.
        Assert.Equal(777, GameManager.instance.totalCoinCount);
        Assert.Equal(2, GameManager.instance.allTimeBestMatchCount);
        Assert.True(GameController.instance.firstGame);
    }

    [Fact]
    public void ChainRecordsAllTimeAndLastGame()
    {
        GameManager gm = Harness.Play();
        // The record is 3 matches at 500, so the two-match chain (73) is recorded for the last
        // game only.
        gm.allTimeBestMatchCount = 3;
        gm.allTimeBestMatchChainScore = 500;
        Chain();
        Assert.Equal(73, Read(SaveLoadManager.bestMatchFile).matchChainScore);
        Assert.False(File.Exists(SaveLoadManager.allTimeBestMatchFile));
        // The record has the same length, 2, at 100 points, so the four-ring chain's 83 still
        // falls short: no all-time file is written and 100 is kept.
        gm.allTimeBestMatchCount = 2;
        gm.allTimeBestMatchChainScore = 100;
        Chain(four: true);
        Assert.Equal(83, Read(SaveLoadManager.bestMatchFile).matchChainScore);
        Assert.False(File.Exists(SaveLoadManager.allTimeBestMatchFile));
        Assert.Equal(100, gm.allTimeBestMatchChainScore);
        // At 80, the 83-point chain beats the record and is written to the all-time file.
        gm.allTimeBestMatchChainScore = 80;
        Chain(four: true);
        Assert.Equal(83, Read(SaveLoadManager.allTimeBestMatchFile).matchChainScore);
        // The third round makes the chain longer than the record's 2, so it wins with count 3 and
        // 208 points.
        Chain(third: true);
        Assert.Equal(3, gm.allTimeBestMatchCount);
        Assert.Equal(208, gm.allTimeBestMatchChainScore);
        MatchSetup m = Read(SaveLoadManager.bestMatchFile);
        Assert.Equal(3, m.matchChainLength);
        Assert.Equal(208, Read(SaveLoadManager.allTimeBestMatchFile).matchChainScore);
        // There are seven rows, one for each ring on the board before the drop. The dropped ring
        // reads x 2, y 0, inner 2, outer 1, matching Chain's R1/2 at (2, 0).
        Assert.Equal(7, m.matchSavedRing.GetLength(0));
        Assert.Equal(new[] { 2, 0, 2, 1 }, m.matchDroppedRing);
        Assert.False(m.matchBrushWillBeUsed);
    }

    [Fact]
    public void BrushChainRecordedFromBeforeThePaintAndReplayed()
    {
        GameManager gm = Harness.Play();
        // (2, 0) holds R3/2, so nothing matches until the brush repaints it, and the R4/0 drop at
        // (4, 4) only adds the board's sixth ring.
        Harness.Board("0 0 R1/0", "1 0 R1/0", "2 0 R3/2", "2 1 R2/0", "2 2 R2/0");
        Harness.Next("R4/0");
        Session.Run("drag next 4 4");
        gm.giftBoxController.firstGift = false;
        gm.giftBoxController.secondGift = true;
        gm.PrepareGift();
        Session.Run("tap giftbox");
        Session.Run("press ClosePopupBrushGiftTutorial");
        Session.Run("drag gift 2 0");
        Session.Run("wait 3");
        // That is 3 for the match and 70 for the chain. The saved board is from before the paint,
        // so (2, 0) is still inner 2, outer 3, while the dropped ring reads outer 1.
        Assert.Equal(73, gm.score);
        MatchSetup m = Read(SaveLoadManager.bestMatchFile);
        Assert.True(m.matchBrushWillBeUsed);
        Assert.Equal(70, m.matchChainScore);
        Assert.Equal(3, m.matchScore);
        Assert.Equal(new[] { 2, 0, 2, 1 }, m.matchDroppedRing);
        int[,] r = m.matchSavedRing;
        Assert.Equal(6, r.GetLength(0));
        Assert.Equal(new[] { 2, 0, 2, 3 }, new[] { r[2, 0], r[2, 1], r[2, 2], r[2, 3] });
        byte[] allTime = File.ReadAllBytes(SaveLoadManager.allTimeBestMatchFile);
        Session.Run("press WatchBestMatch");
        Session.Run("wait 3");
        Session.Run("pause");
        Assert.Equal("BestMatchScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(73, GameManager.instance.score);
        Assert.False(File.Exists(SaveLoadManager.gameSaveFile) || File.Exists(SaveLoadManager.bestMatchFile));
        Assert.Equal(allTime, File.ReadAllBytes(SaveLoadManager.allTimeBestMatchFile));
        // An outer colour of 0 in the dropped ring gets the all-time record refused: watching it
        // deletes the file and leaves (0, 0) empty.
        m.matchDroppedRing[3] = 0;
        using (FileStream s = File.Create(SaveLoadManager.allTimeBestMatchFile)) new BinaryFormatter().Serialize(s, m);
        Session.Run("back");
        Session.Run("press WatchAllTimeBestMatch");
        Assert.False(File.Exists(SaveLoadManager.allTimeBestMatchFile));
        Assert.Null(GameManager.instance.grids2D[0, 0]);
    }
}
