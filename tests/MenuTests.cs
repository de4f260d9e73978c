/*
 * Drives the menu layer through scripted session commands and checks the popups, coins, prefs and
 * ad log that result. Each test starts a fresh session through the harness, presses named buttons,
 * and reads the open popup from the menu controller's current popup name. Purchases fail until the
 * test switches paying on, so most store steps land on the failure popup. Restarting the session
 * on the same data directory shows which purchases and settings persist.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Singleton shortcuts, read at each use so they follow a restarted session.
    /// </summary>
    static MenuController Mc => MenuController.instance;
    static GameController Gc => GameController.instance;
    static string Popup => MenuController.instance.currentPopup;
    /// <summary>
    /// Every scripted line must return empty output, so a command that fails or prints anything
    /// fails the test at that line.
    /// </summary>
    static void Run(params string[] lines) { foreach (string l in lines) Assert.Equal("", Session.Run(l)); }
    /// <summary>
    /// Counts exact matches only, so "Ad shown: video" is not counted by a longer or shorter log
    /// line.
    /// </summary>
    static int Count(string line) => Engine.log.Count(l => l == line);

    // Fills the board with no three of a colour in a line, then drops the last ring: the game ends.
    internal static void FillBoardAndEnd()
    {
        // Turning the free unlock off keeps a free gift from changing what opens when the game
        // ends.
        GameManager.instance.giftBoxController.giftUnlockIsFree = false;
        Harness.FullBoard();
        // The wait lets the end-of-game popup appear before the caller checks it.
        Run("drag next 4 4", "wait 1");
    }

    [Fact]
    public void StoreShowsPricesAndAnswersEachPurchaseUnpaid()
    {
        Harness.Start();
        Run("press OpenPopupStore");
        StorePopupDisplayController store = Mc.popupStore.GetComponent<StorePopupDisplayController>();
        // These are the default prices in store order: small pack, large pack, double coins, no
        // ads.
        Assert.Equal(new[] { "$0.99", "$4.99", "$1.99", "$2.99" }, new[] { store.smallCoinPackPriceText.text,
            store.largeCoinPackPriceText.text, store.doubleCoinPriceText.text, store.noAdsPriceText.text });
        // Without paid purchases each buy opens Failure and hides the wait popup, and closing
        // Failure returns to Store rather than Home.
        foreach (string buy in new[] { "BuyCoinSmallPack", "BuyCoinLargePack", "BuyDoubleCoin", "BuyNoAds" })
        {
            Run("press " + buy);
            Assert.Equal("Failure", Popup);
            Assert.True(Mc.popupFailure.activeSelf && !Mc.popupWait.activeSelf);
            Run("press ClosePopupFailure");
            Assert.Equal("Store", Popup);
        }
        Run("press ClosePopupStore");
        Assert.Equal("Home", Popup);
        // The starting balance of 500 is unchanged because no purchase went through.
        Assert.Equal(500, GameManager.instance.totalCoinCount);
        Assert.True(!GameManager.instance.doubleCoins && GameManager.instance.showAds);
    }

    [Fact]
    public void StorePriceInAnotherCurrencyShowsAmountAndCode()
    {
        Harness.Start();
        // The price string set here is not what the store shows. The decimal is formatted in the
        // current culture and followed by the currency code.
        UnityPurchasing.SetPrice(IAPManager.coinPackLarge_Consumable, "4,49 €", 4.49m, "EUR");
        Run("press OpenPopupStore");
        StorePopupDisplayController store = Mc.popupStore.GetComponent<StorePopupDisplayController>();
        Assert.Equal(4.49m.ToString() + " EUR", store.largeCoinPackPriceText.text);
        // Only the product whose price was set changes; the others keep their defaults.
        Assert.Equal("$0.99", store.smallCoinPackPriceText.text);
    }

    [Fact]
    public void StoreAndPurchasePopupsReturnWhereTheyCameFrom()
    {
        Harness.Play();
        // Opening Store from Pause hides Pause, and closing Store shows it again.
        Run("press OpenPopupPause", "press OpenPopupStore");
        Assert.False(Mc.popupPause.activeSelf);
        Run("press ClosePopupStore");
        Assert.Equal("Pause", Popup);
        // Closing Failure returns to NotEnoughCoins with its transparent layer still up, not to
        // the game.
        Run("press ClosePopupPause", "press OpenPopupNotEnoughCoins", "press BuyCoinLargePack");
        Assert.Equal("Failure", Popup);
        Run("press ClosePopupFailure");
        Assert.Equal("NotEnoughCoins", Popup);
        Assert.True(Mc.popupNotEnoughCoins.activeSelf && Mc.transparentLayer.activeSelf);
        // Coins bought from NotEnoughCoins opened by a gift unlock return to the gift.
        Run("press ClosePopupNotEnoughCoins");
        GameManager.instance.giftBoxController.giftUnlockIsFree = false;
        // 100 coins is below the unlock price, so the unlock opens NotEnoughCoins.
        GameManager.instance.totalCoinCount = 100;
        UnityPurchasing.PayForTests(true);
        Run("press OpenPopupGift", "press BuyCoinToUnlockGift");
        Assert.Equal("NotEnoughCoins", Popup);
        // A paid small pack returns to UnlockGift after Success closes, because NotEnoughCoins was
        // opened from the gift.
        Run("press BuyCoinSmallPack", "press ClosePopupSuccess");
        Assert.Equal("UnlockGift", Popup);
        Assert.True(Mc.popupUnlockGift.activeSelf && !Mc.popupSuccess.activeSelf);
        // Paying is switched off again so the later steps run with unpaid purchases.
        UnityPurchasing.PayForTests(false);
        Run("press ClosePopupGift");
        FillBoardAndEnd();
        // After declining double coins, GameOver is hidden while Store is open and shown again
        // when Store closes.
        Run("press DoubleCoinsNo", "press OpenPopupStore");
        Assert.False(Mc.popupGameOver.activeSelf);
        Run("press ClosePopupStore");
        Assert.Equal("GameOver", Popup);
        Assert.True(Mc.popupGameOver.activeSelf);
    }

    [Fact]
    public void PaidPurchasesCreditCoinsKeepOffersAndGreyTheirButtons()
    {
        Harness.Start();
        Gc.firstGame = false;
        Gc.tutorialCompleted = true;
        // A game that is neither the first nor the tutorial shows the banner at once.
        Run("press PlayClassic");
        Assert.True(Advertisement.Banner.isShowing);
        UnityPurchasing.PayForTests(true);
        Run("press OpenPopupPause", "press OpenPopupStore", "press BuyCoinSmallPack");
        Assert.Equal("Success", Popup);
        // Starting from 500 coins, the small pack adds 5000 for 5500, and the large pack then adds
        // 35000 for 40500. The coin text follows the total.
        Assert.Equal(5500, GameManager.instance.totalCoinCount);
        Run("press ClosePopupSuccess", "press BuyCoinLargePack", "press ClosePopupSuccess");
        Assert.Equal(40500, GameManager.instance.totalCoinCount);
        Assert.Equal("40500", GameManager.instance.coinCountText.text);
        Run("press BuyDoubleCoin");
        Assert.True(Mc.popupSuccess.activeSelf);
        Run("press ClosePopupSuccess", "press BuyNoAds");
        Assert.True(Mc.popupSuccess.activeSelf);
        // No-ads hides the banner straight away.
        Assert.False(Advertisement.Banner.isShowing);
        Run("press ClosePopupSuccess");
        Assert.Equal("Store", Popup);
        StorePopupDisplayController store = Mc.popupStore.GetComponent<StorePopupDisplayController>();
        // After both one-time products are bought, their buttons turn grey, and the no-ads button
        // also loses its price and its collider.
        Assert.True(store.doubleCoinButtonGrey.activeSelf && store.doubleCoinAcquiredText.activeSelf && !store.doubleCoinButtonGreen.activeSelf);
        Assert.True(store.noAdsButtonGrey.activeSelf && !store.noAdsPrice.activeSelf && !store.noAdsButtonCollider.enabled);
        // A purchase that already has its receipt opens no success popup.
        Run("press BuyNoAds");
        Assert.False(Mc.popupSuccess.activeSelf);
        // The restart reads the same data directory, so double coins, no ads and the 40500 balance
        // must have been saved.
        Session.Start(new[] { "--data", Harness.Data });
        GameManager gm = GameManager.instance;
        Assert.True(gm.doubleCoins && !gm.showAds);
        Assert.Equal(40500, gm.totalCoinCount);
    }

    [Fact]
    public void SettingsTogglesLinksServicesTutorialsAndRestore()
    {
        Harness.Start();
        Run("press OpenPopupSettings");
        Assert.Equal("Settings", Popup);
        // While Settings is open every home button collider is disabled. Restore enables them
        // again.
        Assert.DoesNotContain(Mc.homeButtons.Cast<CircleCollider2D>(), b => b.enabled);
        Run("press ToggleMusic", "press ToggleSoundEffects");
        // Both toggles start on, so one press each stores 0 for both prefs.
        Assert.Equal(0, PlayerPrefs.GetInt("MusicOn") + PlayerPrefs.GetInt("SoundFXOn"));
        Run("press RateGame", "press ConnectToFacebook", "press ConnectToLeaderBoards", "press ConnectToAchievements");
        // Each link button logs exactly one OpenURL line: the store page for rating, and the
        // social page.
        Assert.Single(Engine.log, l => l.StartsWith("OpenURL: market://details?id="));
        Assert.Single(Engine.log, l => l.StartsWith("OpenURL: http://facebook.com/"));
        // Without sign-in, the Play Games lists log "none".
        Assert.Contains("Play Games leaderboards: none", Engine.log);
        Assert.Contains("Play Games achievements: none", Engine.log);
        Run("press ShowTutorials");
        Assert.Equal("SettingTutorials", Popup);
        Assert.True(Mc.tutorial.popupTutorials.activeSelf && !Mc.popupSettings.activeSelf);
        // Back from the tutorials list lets Settings reopen. Restore then closes Settings, returns
        // to Home and leaves the game unpaused.
        Run("back", "press OpenPopupSettings", "press RestorePurchase");
        Assert.Equal("Home", Popup);
        Assert.False(Mc.popupSettings.activeSelf || Gc.gameIsPaused);
        Assert.True(Mc.homeButtons.Cast<CircleCollider2D>().All(b => b.enabled));
    }

    [Fact]
    public void SettingsTogglesFlipPrefsMuteSourcesAndKeepBothButtonSetsInStep()
    {
        Harness.Start();
        SoundManager sm = SoundManager.instance;
        Run("press ToggleMusic");
        Assert.Equal(0, PlayerPrefs.GetInt("MusicOn"));
        // Muting music leaves the effect sources alone. The Settings and Pause icon sets must show
        // the same state.
        Assert.True(sm.musicSource.mute && !sm.efxSource.mute);
        Assert.True(Mc.musicOffImage_Settings.activeSelf && Mc.musicOffSign_Pause.activeSelf && !Mc.musicOnImage_Pause.activeSelf && !Mc.musicOnSign_Settings.activeSelf);
        Run("press ToggleMusic", "press ToggleSoundEffects");
        Assert.Equal(1, PlayerPrefs.GetInt("MusicOn"));
        Assert.Equal(0, PlayerPrefs.GetInt("SoundFXOn"));
        Assert.False(sm.musicSource.mute);
        Assert.True(Mc.musicOnImage_Settings.activeSelf && Mc.musicOnSign_Pause.activeSelf && !Mc.musicOffImage_Pause.activeSelf);
        // Sound effects cover all four effect sources, and they are muted and unmuted together.
        Assert.True(sm.efxSource.mute && sm.efxSource2.mute && sm.matchSoundSource.mute && sm.bonusSoundSource.mute);
        Assert.True(Mc.soundFXOffImage_Pause.activeSelf && Mc.soundFXOffSign_Settings.activeSelf && !Mc.soundFXOnImage_Settings.activeSelf);
        Run("press ToggleSoundEffects");
        Assert.Equal(1, PlayerPrefs.GetInt("SoundFXOn"));
        Assert.False(sm.efxSource.mute || sm.efxSource2.mute || sm.matchSoundSource.mute || sm.bonusSoundSource.mute);
        Assert.True(Mc.soundFXOnSign_Pause.activeSelf && !Mc.soundFXOffImage_Settings.activeSelf);
    }

    [Fact]
    public void PauseHomeReplayAndRestart()
    {
        GameManager gm = Harness.Play();
        Run("press OpenPopupPause");
        Assert.True(Mc.popupPause.activeSelf && Gc.gameIsPaused);
        Run("press ClosePopupPause");
        Assert.True(Popup == null && !Gc.gameIsPaused);
        // One ring on the board and a known next ring give a drop that scores 3 with no match.
        Harness.Board("0 0 R1/0");
        Harness.Next("R2/0");
        Run("drag next 4 4", "press OpenPopupPause", "press OpenPopupHome");
        // Going Home from Pause writes the save file, and PlayClassic resumes from it with the
        // score of 3.
        Assert.True(GameManager.instance.home.activeSelf && File.Exists(SaveLoadManager.gameSaveFile));
        Run("press PlayClassic");
        Assert.Equal(3, GameManager.instance.score);
        Run("press OpenPopupPause", "press Replay");
        // Replay deletes the save and starts over at score 0 with three new rings.
        Assert.False(GameManager.instance.home.activeSelf || File.Exists(SaveLoadManager.gameSaveFile));
        Assert.Equal(0, GameManager.instance.score);
        Assert.Equal(3, GameManager.instance.ringsOnBoard.Count);
        Run("press OpenPopupPause", "press Restart");
        // Restart ends the game and returns Home.
        Assert.True(GameManager.instance.home.activeSelf && !Gc.gameInProgress);
        // Home ended the first game; Replay and Restart each show an interstitial.
        Assert.Equal(2, Count("Ad shown: video"));
    }

    [Fact]
    public void BackPausesPlayClosesThePauseAndQuitsFromHome()
    {
        Harness.Play();
        // In play, Back opens Pause; a second Back closes it. From Home, Back quits the session.
        Run("back");
        Assert.Equal("Pause", Popup);
        Run("back");
        Assert.True(Popup == null && !Mc.popupPause.activeSelf);
        Run("press OpenPopupPause", "press OpenPopupHome", "back");
        Assert.True(Session.Quit);
    }

    [Fact]
    public void BackClosesEachPopupAsGameControllerMapsIt()
    {
        Harness.Play();
        // Each popup is opened by its button and closed by Back, and none may leave the game
        // paused or the transparent layer up. Closing the arcade tutorial this way marks it
        // completed.
        foreach (string open in new[] { "Pause", "Gift", "NotEnoughCoins", "Success", "Failure", "TrashTutorial", "ArcadeTutorial" })
        {
            Run("press OpenPopup" + open, "back");
            Assert.True(Popup == null && !Gc.gameIsPaused && !Mc.transparentLayer.activeSelf, open);
        }
        Assert.True(Gc.tutorialArcadeCompleted);
        // Back from Store returns to Pause, the popup it was opened from.
        Run("press OpenPopupPause", "press OpenPopupStore", "back");
        Assert.Equal("Pause", Popup);
        Run("back");
        FillBoardAndEnd();
        Assert.Equal("DoubleCoins", Popup);
        // Back on DoubleCoins moves to GameOver, and Back on GameOver goes Home.
        Run("back");
        Assert.True(Popup == "GameOver" && Mc.popupGameOver.activeSelf);
        Run("back");
        Assert.True(GameManager.instance.home.activeSelf);
        Run("press OpenPopupSettings", "back");
        Assert.True(Popup == "Home" && !Mc.popupSettings.activeSelf);
        // Back from the tutorials list opened through Settings returns to Home, not to Settings.
        Run("press OpenPopupSettings", "press ShowTutorials", "back");
        Assert.True(Popup == "Home" && !Mc.tutorial.popupTutorials.activeSelf && !Gc.gameIsPaused);
    }

    [Fact]
    public void BackIgnoresARepeatWithinHalfASecondAndLeavesBestMatchScene()
    {
        Harness.Play();
        // Two Escape presses 25 frames apart at 60 fps are about 0.42 s apart. The second is
        // ignored, so Pause stays open instead of closing.
        for (int press = 0; press < 2; press++)
        {
            Input.SetKey(KeyCode.Escape, true);
            Engine.Frame(1f / 60);
            Input.SetKey(KeyCode.Escape, false);
            for (int i = 0; i < 24; i++) Engine.Frame(1f / 60);
        }
        Run("wait 1");
        Assert.Equal("Pause", Popup);
        Run("press OpenPopupHome", "press WatchBestMatch");
        Assert.Equal("BestMatchScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // With WatchMatch set, Back leaves the best-match scene for the main scene Home and resets
        // the pref to 0.
        PlayerPrefs.SetInt("WatchMatch", 1);
        Run("back");
        Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(GameManager.instance.home.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("WatchMatch"));
    }

    [Fact]
    public void AdsShowABannerFromTheSecondGameAndDestroyItAtGameEnd()
    {
        Harness.Play();
        // No banner in the first game. Replay starts the second game and shows one.
        Assert.False(Advertisement.Banner.isShowing);
        Run("press OpenPopupPause", "press Replay");
        Assert.True(Advertisement.Banner.isShowing);
        FillBoardAndEnd();
        // Ending the game hides the banner, logged exactly once.
        Assert.False(Advertisement.Banner.isShowing);
        Assert.Equal(1, Count("Banner hidden"));
    }

    [Fact]
    public void ReplayAndRestartShowAnInterstitialOnlyAfterTheFirstGame()
    {
        Harness.Play();
        // Restarting the first game clears the first-game flag and logs no ad or banner line.
        Run("press OpenPopupPause", "press Restart");
        Assert.False(Gc.firstGame);
        Assert.DoesNotContain(Engine.log, l => l.StartsWith("Ad shown") || l.StartsWith("Banner"));
        Run("press PlayClassic", "press OpenPopupPause", "press Replay");
        // Replay in the next game shows one video ad, hides the old banner once, and shows a
        // banner for the new game. Restart shows a second video and leaves no banner.
        Assert.Equal(1, Count("Ad shown: video"));
        Assert.Equal(1, Count("Banner hidden"));
        Assert.True(Advertisement.Banner.isShowing);
        Run("press OpenPopupPause", "press Restart");
        Assert.Equal(2, Count("Ad shown: video"));
        Assert.False(Advertisement.Banner.isShowing);
    }
}
