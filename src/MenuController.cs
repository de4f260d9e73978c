/*
 * Drives the game's popups and routes UI button presses to them by name. Buttons call CallMethod,
 * which plays a click and invokes the named method 0.1 seconds later. Most open methods show a
 * popup and the shared transparentLayer, disable input, pause the game and record the popup's name
 * in currentPopup. Input is GameManager's colliders during play and the home button colliders on
 * the home screen, and each close method reverses these steps. activePopup and activePopupTwo
 * remember which popup the Store or a purchase's wait screen replaced, so closing Store, Success
 * or Failure can restore it. Sound and music toggles persist in PlayerPrefs, and scene changes go
 * through LoadScene.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    public TutorialHandController tutorial;

    public GameObject popupPause;
    public GameObject popupUnlockGift, unlockPrice, unlockFree;
    public GameObject popupDoubleCoins;
    public GameObject popupGameOver;
    public GameObject popupNotEnoughCoins;
    public GameObject popupSettings_Android, popupSettings_IOS;
    public GameObject popupFailure;
    public GameObject popupSuccess;
    public GameObject popupWait;
    public GameObject popupStore;
    public GameObject popupHammerGiftTutorial;
    public GameObject popupBrushGiftTutorial;
    public GameObject popupTrashTutorial;
    public GameObject popupArcadeTutorial;

    public GameObject popupSettings;

    public GameObject transparentLayer, home;

    public GameObject musicOnImage_Settings;
    public GameObject musicOffImage_Settings;
    public GameObject musicOnSign_Settings;
    public GameObject musicOffSign_Settings;

    public GameObject soundFXOnImage_Settings;
    public GameObject soundFXOffImage_Settings;
    public GameObject soundFXOnSign_Settings;
    public GameObject soundFXOffSign_Settings;


    public GameObject musicOnImage_Pause;
    public GameObject musicOffImage_Pause;
    public GameObject musicOnSign_Pause;
    public GameObject musicOffSign_Pause;

    public GameObject soundFXOnImage_Pause;
    public GameObject soundFXOffImage_Pause;
    public GameObject soundFXOnSign_Pause;
    public GameObject soundFXOffSign_Pause;

    public Component[] homeButtons;

    /// <summary>
    /// Name of the popup that the Store or the not-enough-coins popup replaced ('Pause',
    /// 'GameOver', 'Home' or 'UnlockGift'). The matching close method reads it to decide where to
    /// return, then clears it.
    /// </summary>
    public string activePopup;
    /// <summary>
    /// Name of the popup ('Store' or 'NotEnoughCoins') that was hidden when a coin or no-ads
    /// purchase began. ClosePopupSuccess and ClosePopupFailure reopen it and reset this to null.
    /// </summary>
    public string activePopupTwo;

    /// <summary>
    /// Name of the popup now on screen. It is 'Home' on the home screen and null during play with
    /// no popup open.
    /// </summary>
    public string currentPopup;

    public AudioClip clickSound;

    public CircularProgressBar circularProgressBarOnPopup;

    /// <summary>
    /// Only one MenuController is kept. A later copy destroys its GameObject in Awake, but the rest
    /// of that Awake still runs because Destroy takes effect later.
    /// </summary>
    public static MenuController instance = null;

    public void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);

        // Caches the CircleCollider2D components under home, and by default
        // GetComponentsInChildren skips inactive children. The loops below cast each entry back to
        // CircleCollider2D, which holds because only that type is collected here.
        homeButtons = home.GetComponentsInChildren<CircleCollider2D>();
    }

    // Use this for initialization
    public void Start ()
	{
        // Only the icons are synced here, and the audio sources' mute state is not touched. If a
        // key is missing or holds a value other than 0 or 1, the icons keep the state they have in
        // the scene.
        if (PlayerPrefs.HasKey ("MusicOn"))
        {
            int musicOn = PlayerPrefs.GetInt ("MusicOn");

            if (musicOn == 1)
            {
                SetSettingsMusicButton (true);
                SetPauseMusicButton (true);
            }
            else if (musicOn == 0)
            {
                SetSettingsMusicButton (false);
                SetPauseMusicButton (false);
            }
        }

        if (PlayerPrefs.HasKey ("SoundFXOn"))
        {
            int soundFXOn = PlayerPrefs.GetInt ("SoundFXOn");

            if (soundFXOn == 1)
            {
                SetSettingsSoundFXButton (true);
                SetPauseSoundFXButton (true);
            }
            else if (soundFXOn == 0)
            {
                SetSettingsSoundFXButton (false);
                SetPauseSoundFXButton (false);
            }
        }
       
        // From here on, the open, close, restore and tutorial methods for settings all act on the
        // Android variant.
        popupSettings = popupSettings_Android;
	}

    /// <summary>
    /// methodName must match a method of this class exactly, because MonoBehaviour.Invoke finds it
    /// by name, private methods included, and runs it 0.1 seconds later. Every name except
    /// ClosePopupTutorials plays clickSound first.
    /// </summary>
    public void CallMethod(string methodName)
    {
        if (methodName != "ClosePopupTutorials")
            SoundManager.instance.PlaySingle(clickSound);

        Invoke (methodName, 0.1f);
    }

    public void OpenPopupFailure()
    {
        // Hides the wait popup if it is still up, so the failure message takes its place.
        if (popupWait.activeSelf)
            popupWait.SetActive (false);

        popupFailure.SetActive (true);
        transparentLayer.SetActive(true);

        GameManager.instance.TurnOffColliders ();
        GameController.instance.gameIsPaused = true;

        currentPopup = "Failure";
    }

    /// <summary>
    /// Returns to whatever the purchase interrupted. If activePopupTwo is 'Store' or
    /// 'NotEnoughCoins', that popup reopens with the overlay still on and the game still paused;
    /// otherwise colliders, overlay and play are restored.
    /// </summary>
    void ClosePopupFailure()
    {
        if (activePopupTwo == "Store")
        {
            popupFailure.SetActive (false);
            popupStore.SetActive (true);

            activePopupTwo = null;

            GameController.instance.gameIsPaused = true;

            currentPopup = "Store";
        }
        else if (activePopupTwo == "NotEnoughCoins")
        {
            popupFailure.SetActive (false);
            popupNotEnoughCoins.SetActive (true);

            activePopupTwo = null;

            GameController.instance.gameIsPaused = true;

            currentPopup = "NotEnoughCoins";
        }
        else
        {
            popupFailure.SetActive (false);
            GameManager.instance.TurnOnColliders ();
            transparentLayer.SetActive (false);

            GameController.instance.gameIsPaused = false;

            currentPopup = null;
        }
    }

    //UNLOCK GIFT
    public void OpenPopupGift()
    {
        transparentLayer.SetActive(true);
        popupUnlockGift.SetActive(true);

		GameManager.instance.TurnOffColliders ();

        // The progress bar is reset and then updated each time the gift popup opens, so it starts
        // from a fresh state.
        circularProgressBarOnPopup.ResetProgressBar ();
        circularProgressBarOnPopup.UpdateProgressBar ();

        GameController.instance.gameIsPaused = true;
        currentPopup = "UnlockGift";
    }

    void ClosePopupGift()
    {
		GameManager.instance.TurnOnColliders ();
        popupUnlockGift.SetActive(false);

        transparentLayer.SetActive(false);

        GameController.instance.gameIsPaused = false;
        currentPopup = null;
    }

    //NOT ENOUGH COINS
    void OpenPopupNotEnoughCoins()
    {
		GameManager.instance.TurnOffColliders ();
		popupNotEnoughCoins.SetActive(true);

        transparentLayer.SetActive(true);

        GameController.instance.gameIsPaused = true;
        currentPopup = "NotEnoughCoins";
    }

    void ClosePopupNotEnoughCoins()
    {
		GameManager.instance.TurnOnColliders ();
        popupNotEnoughCoins.SetActive(false);

        transparentLayer.SetActive(false);

        // Clears the marker left by BuyCoinToUnlockGift, so closing a later Success popup will not
        // bring the gift popup back.
        if (activePopup == "UnlockGift")
            activePopup = null;

        GameController.instance.gameIsPaused = false;
        currentPopup = null;
    }

    //POPUP PAUSE
    void OpenPopupPause()
    {
        popupPause.SetActive(true);

        transparentLayer.SetActive(true);

		GameManager.instance.TurnOffColliders ();

        GameController.instance.gameIsPaused = true;
        currentPopup = "Pause";
    }

    void ClosePopupPause()
    {
		GameManager.instance.TurnOnColliders ();
        popupPause.SetActive(false);
        transparentLayer.SetActive(false);

        GameController.instance.gameIsPaused = false;
        currentPopup = null;
    }

    //POPUP SETTINGS
    void OpenPopupSettings()
    {
        // On the home screen the home buttons take input rather than GameManager's colliders, so
        // those are the ones disabled.
        foreach (CircleCollider2D button in homeButtons)
            button.enabled = false;

        popupSettings.SetActive(true);
        transparentLayer.SetActive(true);

        GameController.instance.gameIsPaused = true;
        currentPopup = "Settings";
    }

    void ClosePopupSettings()
    {
        foreach (CircleCollider2D button in homeButtons)
            button.enabled = true;

        popupSettings.SetActive(false);
        transparentLayer.SetActive(false);

        GameController.instance.gameIsPaused = false;
        // Closing returns to the home screen, so currentPopup becomes 'Home' rather than null.
        currentPopup = "Home";
    }

	//POPUP STORE
	void OpenPopupStore()
	{
		
        // Records which screen the Store replaces so ClosePopupStore can restore it, checking
        // Pause, then GameOver, then Home. Only the Home case turns on the overlay and disables
        // the home buttons; the other two leave overlay and input as they were. If none is active,
        // activePopup keeps its earlier value.
        if (popupPause.activeSelf)
        {
            activePopup = "Pause";
            popupPause.SetActive(false);
        }
        else if (popupGameOver.activeSelf)
        {
            activePopup = "GameOver";
            popupGameOver.SetActive(false);
        }
        else if (home.activeSelf)
        {
            foreach (CircleCollider2D button in homeButtons)
                button.enabled = false;

            transparentLayer.SetActive (true);

            activePopup = "Home";
        }

		popupStore.SetActive (true);
		
		GameController.instance.gameIsPaused = true;
        currentPopup = "Store";
	}

	/// <summary>
	/// Reads and clears activePopup to go back to the screen OpenPopupStore recorded. Pause and
	/// GameOver stay paused, while Home re-enables the home buttons and unpauses. With any other
	/// value the Store stays open.
	/// </summary>
	void ClosePopupStore()
	{
        //Open Pause popup         
        if (activePopup == "Pause")
        {
            popupStore.SetActive (false);
            popupPause.SetActive (true);

            activePopup = null;

            GameController.instance.gameIsPaused = true;
            currentPopup = "Pause";
        }
        //Open Game Over popup
        else if (activePopup == "GameOver")
        {
            popupStore.SetActive (false);
            popupGameOver.SetActive (true);

            activePopup = null;

            GameController.instance.gameIsPaused = true;
            currentPopup = "GameOver";

        }
        //Open Home Screen
        else if(activePopup == "Home")
        {
            popupStore.SetActive (false);
            transparentLayer.SetActive (false);

            foreach (CircleCollider2D button in homeButtons)
                button.enabled = true;

            activePopup = null;

            GameController.instance.gameIsPaused = false;
            currentPopup = "Home";
        }
	}

    //POPUP SUCCESS
    public void OpenPopupSuccess()
    {
        if (popupWait.activeSelf)
            popupWait.SetActive (false);
        
        popupSuccess.SetActive(true);
        transparentLayer.SetActive(true);

        GameManager.instance.TurnOffColliders ();

        GameController.instance.gameIsPaused = true;

        currentPopup = "Success";
    }

    void ClosePopupSuccess()
    {
        // Mirrors ClosePopupFailure, except that after a purchase started from NotEnoughCoins it
        // can go back to the gift popup instead of that popup.
        if (activePopupTwo == "Store")
        {
            popupSuccess.SetActive (false);
            popupStore.SetActive (true);

            activePopupTwo = null;

            GameController.instance.gameIsPaused = true;

            currentPopup = "Store";
        }
        else if (activePopupTwo == "NotEnoughCoins")
        {
            popupSuccess.SetActive (false);
            activePopupTwo = null;

            // Example: the gift costs 200 and the player has 50, so BuyCoinToUnlockGift sets
            // activePopup to 'UnlockGift' and shows NotEnoughCoins. A small pack bought there
            // leads to Success, and closing it reopens the gift popup so the player can retry.
            // Colliders stay off throughout, because nothing on that path turned them back on.
            if (activePopup == "UnlockGift")
            {
                popupUnlockGift.SetActive (true);

                activePopup = null;

                GameController.instance.gameIsPaused = true;

                currentPopup = "UnlockGift";
            }
            else
            {
                GameManager.instance.TurnOnColliders ();
                transparentLayer.SetActive (false);

                GameController.instance.gameIsPaused = false;
                currentPopup = null;
            }
        }
        else
        {
            popupSuccess.SetActive (false);
            GameManager.instance.TurnOnColliders ();
            transparentLayer.SetActive (false);

            GameController.instance.gameIsPaused = false;
            currentPopup = null;
        }

    }

    //POPUP WAIT
    public void OpenPopupWait()
    {
        // Unlike the other popups, this neither shows the overlay nor disables colliders. The
        // purchase methods call it right after hiding Store or NotEnoughCoins, whose overlay and
        // disabled input stay in place.
        popupWait.SetActive (true);

        GameController.instance.gameIsPaused = true;

        currentPopup = "Success";
    }

    void ClosePopupWait()
    {
        popupWait.SetActive (false);
        transparentLayer.SetActive (false);
        GameController.instance.gameIsPaused = false;

        // The wait popup can come from the home screen or from play, so whether home is active
        // decides which input to restore.
        if (home.activeSelf)
        {
            foreach (CircleCollider2D button in homeButtons)
                button.enabled = true;

            currentPopup = "Home";
        }
        else
        {
            GameManager.instance.TurnOnColliders ();
            currentPopup = null;
        }

    }

    //BRUSH GIFT TUTORIAL
    public void OpenPopupBrushGiftTutorial()
    {
        GameManager.instance.TurnOffColliders();

        transparentLayer.SetActive(true);
        popupBrushGiftTutorial.SetActive(true);

        GameController.instance.gameIsPaused = true;
        currentPopup = "BrushTutorial";
    }

    void ClosePopupBrushGiftTutorial()
    {
        GameManager.instance.TurnOnColliders();
        popupBrushGiftTutorial.SetActive(false);

        transparentLayer.SetActive(false);

        GameController.instance.gameIsPaused = false;
        currentPopup = null;
    }

    //HAMMER GIFT TUTORIAL
    public void OpenPopupHammerGiftTutorial()
    {
        GameManager.instance.TurnOffColliders();

        transparentLayer.SetActive(true);
        popupHammerGiftTutorial.SetActive(true);

        GameController.instance.gameIsPaused = true;
        currentPopup = "HammerTutorial";
    }

    void ClosePopupHammerGiftTutorial()
    {
        GameManager.instance.TurnOnColliders();
        popupHammerGiftTutorial.SetActive(false);

        transparentLayer.SetActive(false);

        GameController.instance.gameIsPaused = false;
        currentPopup = null;
    }

    //TRASH TUTORIAL
    public void OpenPopupTrashTutorial()
    {
        transparentLayer.SetActive(true);
		popupTrashTutorial.SetActive(true);

        GameManager.instance.TurnOffColliders();

        GameController.instance.gameIsPaused = true;
        currentPopup = "TrashTutorial";
    }

    void ClosePopupTrashTutorial()
    {
        GameManager.instance.TurnOnColliders();
        popupTrashTutorial.SetActive(false);

        transparentLayer.SetActive(false);

        GameController.instance.gameIsPaused = false;
        currentPopup = null;
    }

	//ARCADE TUTORIAL
	public void OpenPopupArcadeTutorial()
	{
		transparentLayer.SetActive(true);
		popupArcadeTutorial.SetActive(true);

		GameManager.instance.TurnOffColliders ();

		GameController.instance.gameIsPaused = true;
		currentPopup = "ArcadeTutorial";
	}

	void ClosePopupArcadeTutorial()
	{
		// Marks the arcade tutorial done both in GameController and in PlayerPrefs, then saves
		// player info.
		GameManager.instance.TurnOnColliders();
		popupArcadeTutorial.SetActive(false);

		transparentLayer.SetActive(false);

		GameController.instance.gameIsPaused = false;
        GameController.instance.tutorialArcadeCompleted = true;
        PlayerPrefs.SetInt("tutorialArcadeCompleted", 1);
        SaveLoadManager.SetPlayerInfo();
		currentPopup = null;
	}

    void BuyCoinToUnlockGift()
    {
        // A free unlock is used first and costs nothing. The popup switches from the free label to
        // the price label, and the flag is cleared and saved, so the next unlock charges coins.
        if (GameManager.instance.giftBoxController.giftUnlockIsFree)
        {
			unlockPrice.SetActive (true);
			unlockFree.SetActive (false);
            GameManager.instance.giftBoxController.giftUnlockIsFree = false;
            SaveLoadManager.SetPlayerInfo();

            GameManager.instance.PrepareGift();

            ClosePopupGift();
        }
        else if (GameManager.instance.totalCoinCount >= GameManager.instance.unlockGiftPrice)
        {
            // Paid unlock: the price doubles after each purchase. For example, 250 coins at a
            // price of 100 leaves 150 coins and a new price of 200. The save happens before the
            // coin text refresh and the gift preparation.
            GameManager.instance.totalCoinCount -= GameManager.instance.unlockGiftPrice;
			GameManager.instance.unlockGiftPrice *= 2;
            SaveLoadManager.SetPlayerInfo();
            GameManager.instance.UpdateCoinCountText();
            GameManager.instance.PrepareGift();

            ClosePopupGift();
        }
        else
        {			
            // With too few coins the gift popup closes, and activePopup remembers it so a
            // successful coin purchase can bring it back.
            ClosePopupGift();
            activePopup = "UnlockGift";
            OpenPopupNotEnoughCoins();
        }
    }

    void BuyNoAds()
    {
        // Hides the Store and remembers it in activePopupTwo before showing the wait popup and
        // asking IAPManager to buy. The Success or Failure close can then return to the Store.
        activePopupTwo = "Store";

        popupStore.SetActive (false);

        OpenPopupWait();
        IAPManager.instance.BuyNoAds ();
    }

    void BuyDoubleCoin()
    {
        activePopupTwo = "Store";

        popupStore.SetActive (false);

        OpenPopupWait();
        IAPManager.instance.BuyDoubleCoins ();
    }

    void BuyCoinSmallPack()
    {
        // Coin packs can be bought from the Store or from the NotEnoughCoins popup. Whichever is
        // showing is hidden and remembered for the Success or Failure close. If neither is
        // showing, activePopupTwo keeps its old value.
        if (popupStore.activeSelf)
        {
            activePopupTwo = "Store";
            popupStore.SetActive (false);
        }
        else if (popupNotEnoughCoins.activeSelf)
        {
            activePopupTwo = "NotEnoughCoins";
            popupNotEnoughCoins.SetActive (false);
        }

        OpenPopupWait();
        IAPManager.instance.BuySmallCoinPack ();
    }

    void BuyCoinLargePack()
    {
        if (popupStore.activeSelf)
        {
            activePopupTwo = "Store";
            popupStore.SetActive (false);
        }
        else if (popupNotEnoughCoins.activeSelf)
        {
            activePopupTwo = "NotEnoughCoins";
            popupNotEnoughCoins.SetActive (false);
        }

        OpenPopupWait();
        IAPManager.instance.BuyLargeCoinPack ();
    }

    void RestorePurchase()
    {
        // Closes settings and returns to the home screen in the same way as ClosePopupSettings.
        transparentLayer.SetActive (false);
        popupSettings.SetActive (false);

        foreach (CircleCollider2D button in homeButtons)
            button.enabled = true;

        GameController.instance.gameIsPaused = false;
        currentPopup = "Home";

    }

    void RateGame()
    {
        Application.OpenURL("market://details?id=com.TaldaLia.Omino");
    }

    void ConnectToFacebook()
    {
        Application.OpenURL ("http://facebook.com/OminoGame");
    }

    void ConnectToLeaderBoards()
    {
        GameServicesManager.instance.ShowLeaderboards();
    }

    void ConnectToAchievements()
    {
        GameServicesManager.instance.ShowAchievements();
    }

    void ShowTutorials()
    {
        // Settings is hidden, but the overlay and the disabled home buttons are left as they are
        // while tutorials play. The flag tells the tutorial controller they were started from
        // settings, and ClosePopupTutorials later re-enables the home buttons.
        popupSettings.SetActive(false);

        tutorial.playTutorialsFromSettingMenu = true;
        tutorial.ShowTutorials();
    }

    /// <summary>
    /// Public, and the one name CallMethod invokes without a click sound. It restores the
    /// home-screen input and unpaused state after tutorials.
    /// </summary>
    public void ClosePopupTutorials()
    {
        foreach (CircleCollider2D button in homeButtons)
            button.enabled = true;

        GameController.instance.gameIsPaused = false;
        currentPopup = "Home";
    }

    void DoubleCoinsYes()
    {
        // Music restarts, and coins are doubled in this same call right after the rewarded ad is
        // requested. Then the double-coins popup gives way to the game over popup.
        AdManager.instance.ShowRewardedAd ();
        SoundManager.instance.musicSource.Play ();
        GameManager.instance.DoubleCoins();
        popupDoubleCoins.SetActive(false);
        popupGameOver.SetActive(true);
        currentPopup = "GameOver";
    }

    void DoubleCoinsNo()
    {
        // Same as DoubleCoinsYes, but without the ad or the doubling.
        SoundManager.instance.musicSource.Play ();
        popupDoubleCoins.SetActive(false);
        popupGameOver.SetActive(true);
        currentPopup = "GameOver";
    }

    void WatchBestMatch()
    {
        // These flags select this game's best match over the all-time one. Save writes them to
        // disk before the scene change.
        PlayerPrefs.SetInt("ShowGameBestMatch", 1);
        PlayerPrefs.SetInt("ShowAllTimeBestMatch", 0);
        PlayerPrefs.SetInt("WatchMatch", 0);
        PlayerPrefs.Save();
        GameController.instance.gameInProgress = false;
        GameController.instance.gameIsNew = true;
        GameController.instance.gameIsPaused = false;

        // The banner is destroyed only when ads are on and this is not the first game, the same
        // condition Replay and Restart use before an interstitial.
        if (!GameController.instance.firstGame && GameManager.instance.showAds)
            AdManager.instance.DestroyBanner();

        LoadScene("BestMatchScene");
    }

    void WatchAllTimeBestMatch()
    {
        PlayerPrefs.SetInt("ShowGameBestMatch", 0);
        PlayerPrefs.SetInt("ShowAllTimeBestMatch", 1);
        PlayerPrefs.SetInt("WatchMatch", 0);
        PlayerPrefs.Save();
        GameController.instance.gameInProgress = false;
        GameController.instance.gameIsNew = true;
        GameController.instance.gameIsPaused = false;

        if (!GameController.instance.firstGame && GameManager.instance.showAds)
            AdManager.instance.DestroyBanner();

        LoadScene("BestMatchScene");
    }

    void PlayClassic()
    {
        GameController.instance.gameMode = GameMode.Classic;
        StartNewGame();
    }

    void PlayArcade()
    {
        GameController.instance.gameMode = GameMode.Arcade;
        StartNewGame();
    }

    /// <summary>
    /// Marks a game as in progress and unpaused before building the board. tutorialCompleted
    /// decides between the normal board and the tutorial board with the hand tutorial, and the home
    /// screen is hidden last.
    /// </summary>
    void StartNewGame()
    {
        GameController.instance.gameIsNew = false;
        GameController.instance.gameIsRestarted = false;
        GameController.instance.gameInProgress = true;
        GameController.instance.gameIsPaused = false;

		if (GameController.instance.tutorialCompleted) 
		{
			GameManager.instance.SetupBoard ();
		} 
		else 
		{
                GameManager.instance.SetupTutorialBoard ();
                tutorial.StartTutorial ();
		}
        
        home.SetActive(false);
    }

    /// <summary>
    /// Saves the current game, then reuses Restart, which reloads MainScene with gameIsNew set.
    /// </summary>
    void OpenPopupHome()
    {
        SaveLoadManager.SaveGame();
        currentPopup = "Home";
        Restart();
    }

    /// <summary>
    /// Unlike Restart, this clears the saved game and sets gameIsRestarted instead of gameIsNew
    /// before reloading MainScene.
    /// </summary>
    void Replay()
    {
        SaveLoadManager.ClearGameData();

        // The first game ends without an ad: firstGame is cleared and saved, so later replays show
        // the interstitial when showAds is on.
        if (GameController.instance.firstGame)
        {
            GameController.instance.firstGame = false;
            SaveLoadManager.SetPlayerInfo();
        }
        //Show Ad and Destroy Banner
        else if (GameManager.instance.showAds)
        {
            AdManager.instance.DestroyBanner();
			AdManager.instance.ShowInterstitial();
        }

        GameController.instance.gameInProgress = false;
        GameController.instance.gameIsRestarted = true;
        GameController.instance.gameIsNew = false;
        GameController.instance.gameIsPaused = false;

        LoadScene("MainScene");
    }

    void Restart()
    {
        if (GameController.instance.firstGame)
        {
            GameController.instance.firstGame = false;
            SaveLoadManager.SetPlayerInfo();
        }
        //Show Ad and Destroy Banner
        else if (GameManager.instance.showAds)
        {
            AdManager.instance.DestroyBanner();
            AdManager.instance.ShowInterstitial();
        }

        GameController.instance.gameInProgress = false;
        GameController.instance.gameIsRestarted = false;
        GameController.instance.gameIsNew = true;
        GameController.instance.gameIsPaused = false;

        LoadScene("MainScene");
    }


    /// <summary>
    /// Flips the stored sound-effects flag between 1 and 0 and mutes or unmutes all four effect
    /// sources. It also updates both the settings and the pause icons so the two popups agree.
    /// Nothing happens if the key was never set, and PlayerPrefs.Save runs only inside that branch.
    /// </summary>
    void ToggleSoundEffects()
    {
        if (PlayerPrefs.HasKey ("SoundFXOn"))
        {
            int soundFXOn = PlayerPrefs.GetInt ("SoundFXOn");

            if (soundFXOn == 1)
            {
                PlayerPrefs.SetInt ("SoundFXOn", 0);

                SoundManager.instance.efxSource.mute = true;
                SoundManager.instance.efxSource2.mute = true;
                SoundManager.instance.matchSoundSource.mute = true;
                SoundManager.instance.bonusSoundSource.mute = true;

                SetSettingsSoundFXButton (false);
                SetPauseSoundFXButton (false);
            }
            else if (soundFXOn == 0)
            {
                PlayerPrefs.SetInt ("SoundFXOn", 1);

                SoundManager.instance.efxSource.mute = false;
                SoundManager.instance.efxSource2.mute = false;
                SoundManager.instance.matchSoundSource.mute = false;
                SoundManager.instance.bonusSoundSource.mute = false;

                SetSettingsSoundFXButton (true);
                SetPauseSoundFXButton (true);
            }

            PlayerPrefs.Save ();
        }
    }

    /// <summary>
    /// Same scheme as ToggleSoundEffects, applied to musicSource and the 'MusicOn' key.
    /// </summary>
    void ToggleMusic()
    {
        if (PlayerPrefs.HasKey ("MusicOn"))
        {
            int musicOn = PlayerPrefs.GetInt ("MusicOn");

            if (musicOn == 1)
            {
                PlayerPrefs.SetInt ("MusicOn", 0);
                SoundManager.instance.musicSource.mute = true;

                SetSettingsMusicButton (false);
                SetPauseMusicButton (false);
            }
            else if (musicOn == 0)
            {
                PlayerPrefs.SetInt ("MusicOn", 1);
                SoundManager.instance.musicSource.mute = false;

                SetSettingsMusicButton (true);
                SetPauseMusicButton (true);
            }

            PlayerPrefs.Save ();
        }
    }

    /// <summary>
    /// Shows the 'on' image and sign and hides the 'off' pair, so one pair is visible at a time.
    /// The other three setters follow the same pattern for their own popup and channel.
    /// </summary>
    void SetSettingsSoundFXButton(bool on)
    {
        soundFXOnImage_Settings.SetActive (on);
        soundFXOnSign_Settings.SetActive (on);

        soundFXOffImage_Settings.SetActive (!on);
        soundFXOffSign_Settings.SetActive (!on);
    }

    void SetSettingsMusicButton(bool on)
    {
		musicOnImage_Settings.SetActive(on);
		musicOnSign_Settings.SetActive(on);

		musicOffImage_Settings.SetActive(!on);
		musicOffSign_Settings.SetActive(!on);
    }

    void SetPauseSoundFXButton(bool on)
    {
		soundFXOnImage_Pause.SetActive(on);
		soundFXOnSign_Pause.SetActive(on);

		soundFXOffImage_Pause.SetActive(!on);
		soundFXOffSign_Pause.SetActive(!on);
    }

    void SetPauseMusicButton(bool on)
    {
		musicOnImage_Pause.SetActive(on);
		musicOnSign_Pause.SetActive(on);

		musicOffImage_Pause.SetActive(!on);
		musicOffSign_Pause.SetActive(!on);
    }

    void LoadScene(string sceneName)
    {
        // SceneManager.LoadScene by name uses single mode, so the current scene is replaced.
        SceneManager.LoadScene(sceneName);
    }

}
