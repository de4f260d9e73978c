using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{
    //this script talks to the ad service: banner during play, an interstitial between games and a rewarded video for double coins.

    public static AdManager instance = null; //AdManager instance so the ad calls can be made from other scripts.

    public string gameId = "YOUR_GAME_ID";

    public bool testMode = true;

    void Awake()
    {
        //in singleton pattern, there needs to be exactly ONE AdManager so if current instance is null, this object becomes the instance
        if (instance == null)
        {
            instance = this;

            //No destroy on load will occur.
            DontDestroyOnLoad(gameObject);
        }

        //If current instance of AdManager is somehow not this object, then the current object will be destroyed
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
    }

    void Start()
    {
        Advertisement.Initialize(gameId, testMode);
    }

    public void RequestBanner()
    {
        Advertisement.Banner.Show("banner");
    }

    public void DestroyBanner()
    {
        Advertisement.Banner.Hide(true);
    }

    //called when the player buys no ads, and when the app is paused or quit
    public void RemoveAds()
    {
        Advertisement.Banner.Hide(true);
    }

    public void ShowRewardedAd()
    {
        Advertisement.Show("rewardedVideo");
    }

    public void ShowInterstitial()
    {
        Advertisement.Show("video");
    }
}
