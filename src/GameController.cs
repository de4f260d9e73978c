/*
 * Keeps one controller alive across scene loads that sorts the device into phone or tablet and
 * handles the Android back key. Awake keeps the first instance and destroys later copies before
 * they measure anything. It then stores world size, screen diagonal and height-to-width ratio, and
 * picks the device type. Update turns each back press into the matching popup close, pause, quit
 * or scene change, depending on the active scene and the pause flag set elsewhere. Tutorial flags
 * are filled from PlayerPrefs only when CheckPlayerPrefs is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour 
{
    public bool gameIsRestarted;
    public bool gameInProgress;
    /// <summary>
    /// Read by Update to decide whether the back key closes the current popup or opens the pause
    /// popup.
    /// </summary>
    public bool gameIsPaused;
    public GameMode gameMode;
    public string deviceType = "phone";
    public bool tutorialCompleted;
    public bool tutorialArcadeCompleted;
    public bool gameIsNew = true;
    public bool firstGame = true;
    /// <summary>
    /// Both times are rewritten on every frame the key is held, so a held key acts once, and a new
    /// press counts only 0.5 seconds after the last held frame.
    /// </summary>
    private float previousBackButtonPressTime;
    private float lastBackButtonPressTime;
    private int baseTabletHeight = 1280;
    public Vector2 worldSize;
    public float deviceDiagonalSizeInInches;
    public double deviceAspectRatio;
    private Scene currentScene;
    private string sceneName;

    public static GameController instance = null;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        worldSize = GameController.GetWorldSize();

        deviceDiagonalSizeInInches = GameController.DeviceDiagonalSizeInInches();

        deviceAspectRatio = GameController.DeviceAspectRatio();

        // Ratio is height over width: a 1200x1920 portrait screen gives 1.6 with 1920 pixels of
        // height, so it is a tablet; 1080x1920 gives about 1.78 and stays a phone.
        if (deviceAspectRatio <= 1.6f && Screen.height >= baseTabletHeight)
        {
          deviceType = "tablet";
        }

        // Any ratio under 1.5 counts as a tablet whatever the resolution.
        if (deviceAspectRatio < 1.5f)
        {
          deviceType = "tablet";
        }
    }
    
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                previousBackButtonPressTime = lastBackButtonPressTime;
        
                lastBackButtonPressTime = Time.time;
        
                 // Ignore repeated presses within half a second.
                if (lastBackButtonPressTime - previousBackButtonPressTime < 0.5f) 
                {
                    return;
                }

                currentScene = SceneManager.GetActiveScene();

                sceneName = currentScene.name;

                if (sceneName == "MainScene")
                {
                  if (gameIsPaused == true)
                  {
                      // Popup names not listed fall to default, and the key does nothing.
                      switch (MenuController.instance.currentPopup)
                      {
                          case "Pause":
                          MenuController.instance.CallMethod("ClosePopupPause");
                          break;

                          case "Settings":
                          MenuController.instance.CallMethod("ClosePopupSettings");
                          break;

                          case "Store":
                          MenuController.instance.CallMethod("ClosePopupStore");
                          break;

                          case "UnlockGift":
                          MenuController.instance.CallMethod("ClosePopupGift");
                          break;

                          case "NotEnoughCoins":
                          MenuController.instance.CallMethod("ClosePopupNotEnoughCoins");
                          break;

                          case "Success":
                          MenuController.instance.CallMethod("ClosePopupSuccess");
                          break;

                          case "Failure":
                          MenuController.instance.CallMethod("ClosePopupFailure");
                          break;

                          case "DoubleCoins":
                          MenuController.instance.CallMethod("DoubleCoinsNo");
                          break;

                          case "GameOver":
                          MenuController.instance.CallMethod("Restart");
                          break;

                          case "TrashTutorial":
                          MenuController.instance.CallMethod("ClosePopupTrashTutorial");
                          break;

                          case "ArcadeTutorial":
                          MenuController.instance.CallMethod("ClosePopupArcadeTutorial");
                          break;

                          case "SettingTutorials":
                          GameManager.instance.tutorial.CloseTutorials();
                          break;

                          default:
                          break;
                      }
                  }
                  else
                  {
                      // From the home screen the key quits; anywhere else in play it pauses.
                      if (GameManager.instance.home.activeInHierarchy == true)
                      {
                          Application.Quit();
                      }
                      else
                      {
                          MenuController.instance.CallMethod("OpenPopupPause");
                      }
                  }
                }
                else if (sceneName == "BestMatchScene")
                {
                    // Clears the WatchMatch flag and writes it to disk before the scene switch.
                    PlayerPrefs.SetInt("WatchMatch", 0);
                
                    PlayerPrefs.Save();
              
                    SceneManager.LoadScene("MainScene");
                }

                return;
            }
            else
            {
                return;
            }
        }
        else
        {
            return;
        }
    }

    public static Vector2 GetWorldSize()
  {
    // Orthographic size is half the view height; size 5 on a 1080x1920 screen gives height 10 and
    // width 5.625. This needs a main camera in the scene.
    float orthoCameraSize = Camera.main.orthographicSize;
    float height = orthoCameraSize * 2;
    float width = height * Screen.width / Screen.height;

    return new Vector2(width, height);
  }

  public static float DeviceDiagonalSizeInInches()
  {
    // Pixels divided by dots per inch give inches; 1080x1920 at 400 dpi is 2.7 by 4.8, about 5.51
    // inches across.
    float screenWidth = Screen.width / Screen.dpi;
    float screenHeight = Screen.height / Screen.dpi;
    return Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
  }

  public static double DeviceAspectRatio()
  {
    // The cast keeps the division fractional; plain int division would turn 1920/1080 into 1.
    return (double)Screen.height / Screen.width;
  }

  public void CheckPlayerPrefs()
  {
    // Flags are only ever set to true here, never cleared, and a missing key leaves them as they
    // were.
    if (PlayerPrefs.HasKey("tutorialCompleted") && PlayerPrefs.GetInt("tutorialCompleted") > 0)
    {
      tutorialCompleted = true;
    }

    if (PlayerPrefs.HasKey("tutorialArcadeCompleted") && PlayerPrefs.GetInt("tutorialArcadeCompleted") > 0)
    {
      tutorialArcadeCompleted = true;
    }
  }
}
