using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

public class GameServicesManager : MonoBehaviour
{
	
	/// <summary>
	/// Set by the first Awake only; any later copy destroys itself, so this always points at the
	/// copy kept across scene loads.
	/// </summary>
	public static GameServicesManager instance = null;              //Static instance of GameServicesManager which allows it to be accessed by any other script.

	private bool showLeaderboards;
    private bool showAchievements;

    void Awake()
    {
		
		//Check if instance already exists
		if (instance == null) 
		{																																						

			//if not, set instance to this
			instance = this;

			//Sets this to not be destroyed when reloading scene
			DontDestroyOnLoad(gameObject);
		} 

		//If instance already exists and it's not this:
		else if (instance != this) 
		{
			
			//Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a GameServicesManager.
			Destroy (gameObject);	
			return;
		}
	}

    // Start is called before the first frame update
    void Start()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

        // Activate the Play Games platform. This will make it the default
        // implementation of Social.Active
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        // PostScoreToLeaderBoard and PostScoreToArcadeLeaderBoard go through Social.ReportScore,
        // so they depend on this Activate call having run first.
        PlayGamesPlatform.Activate();

        //Start to authenticate silent
        PlayGamesPlatform.Instance.Authenticate(SignInCallback, true);
    }

    public void ShowLeaderboards()
    {
        //Check if the user is already authenticated
        if (PlayGamesPlatform.Instance.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI();
        }
        else
        {
            // The flag remembers the request so SignInCallback can open the UI once this
            // interactive sign-in (false means not silent) succeeds.
            showLeaderboards = true;
            PlayGamesPlatform.Instance.Authenticate(SignInCallback, false);
        }
    }

    public void PostScoreToLeaderBoard(int score)
    {
        // While signed out the score is dropped, not queued.
        if (PlayGamesPlatform.Instance.localUser.authenticated)
        {
            // Report score to leaderboard
            Social.ReportScore(score, "YOUR_LEADERBOARD_ID", PostScoreCallBack);
        }
    }

    public void PostScoreToArcadeLeaderBoard(int score)
    {
        if (PlayGamesPlatform.Instance.localUser.authenticated)
        {
            // Report score to leaderboard
            Social.ReportScore(score, "YOUR_ARCADE_LEADERBOARD_ID", PostScoreCallBack);
        }
    }

    public void ShowAchievements()
    {
        //Check if the user is already authenticated
        if (PlayGamesPlatform.Instance.localUser.authenticated)
        {
            PlayGamesPlatform.Instance.ShowAchievementsUI();
        }
        else
        {
            showAchievements = true;
            PlayGamesPlatform.Instance.Authenticate(SignInCallback, false);
        }
    }

    public void UnlockAchievement(string achievementID)
    {
        if (PlayGamesPlatform.Instance.localUser.authenticated)
        {
            // A progress of 100.0 reports the achievement as fully complete.
            PlayGamesPlatform.Instance.ReportProgress(achievementID, 100.0, UnlockAchievementCallBack);
        }
    }

    /// <summary>
    /// If both flags are set, only the achievements UI opens and the leaderboard flag stays set. A
    /// failed sign-in clears both, so a later silent sign-in opens nothing.
    /// </summary>
    public void SignInCallback(bool success)
    {
        if (success)
        {
            Debug.Log("Signed in as: " + Social.localUser.userName);

            if (showAchievements == true)
            {
                PlayGamesPlatform.Instance.ShowAchievementsUI();
                showAchievements = false;
            }
            else if (showLeaderboards == true)
            {
                PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
                showLeaderboards = false;
            }
        }
        else
        {
            Debug.Log("Sign-in failed...");          
            showAchievements = false;
            showLeaderboards = false;
        }
    }

    public void PostScoreCallBack(bool success)
    {
    }

    public void UnlockAchievementCallBack(bool success)
    {
    }
} 
