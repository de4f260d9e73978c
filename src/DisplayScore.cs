/*
 * Builds the end-of-game score screen once, in Start, from the shared GameManager state. Coins
 * (doubled when double coins are on) and score go into text fields, and the coin group shifts by
 * digit count. A high score shows a delayed badge and sound, and the replay button appears only
 * with more than one best match and a saved match file.
 */
using UnityEngine;
using TMPro;

public class DisplayScore : MonoBehaviour
{
  public TextMeshPro currentScoreValue;
  public TextMeshPro currentCoinsValue;
  public SpriteRenderer coinIcon;
  public GameObject coinCountContainer;
  /// <summary>
  /// Coin count as displayed, already doubled if needed; DetermineCoinCountPosition reads it, so it
  /// must be set first.
  /// </summary>
  private int currentCoinCount;
  public AudioClip highScoreBadgeSound;
  public GameObject highScoreBadge;
  public GameObject watchBestMatchButton;
  
	// Use this for initialization
	void Start ()
  {
    currentCoinCount = GameManager.instance.currentCoinCount;

    if (GameManager.instance.doubleCoins == true)
    {
      currentCoinCount = currentCoinCount * 2;
    }

    currentCoinsValue.text = currentCoinCount.ToString();

    DetermineCoinCountPosition();

    currentScoreValue.text = GameManager.instance.score.ToString();

    if (GameManager.instance.highScoreAchieved == true)
    {
      // Invoked by name after 0.5 seconds, so renaming ActivateHighScoreBadge silently stops the
      // badge without a compile error.
      Invoke("ActivateHighScoreBadge", 0.5f);
    }

    if (GameManager.instance.bestMatchCount > 1 && System.IO.File.Exists(Application.persistentDataPath + "/bestMatch.sav"))
    {
      watchBestMatchButton.SetActive(true);
    }
	}

  private void DetermineCoinCountPosition()
  {
    int currentCoinValueCountDigits;

    // Negative counts and counts of 10000 or more both fall through to the five-digit case.
    if (currentCoinCount >= 0 && currentCoinCount < 10)
    {
      currentCoinValueCountDigits = 1;
    }
    else if (currentCoinCount >= 10 && currentCoinCount < 100)
    {
      currentCoinValueCountDigits = 2;
    }
    else if (currentCoinCount >= 100 && currentCoinCount < 1000)
    {
      currentCoinValueCountDigits = 3;
    }
    else if (currentCoinCount >= 1000 && currentCoinCount < 10000)
    {
      currentCoinValueCountDigits = 4;
    }
    else
    {
      currentCoinValueCountDigits = 5;
    }

    Vector3 coinIconSize = coinIcon.bounds.size;

    // Offsets step by 0.35 icon widths per digit around the three-digit centre; 42 coins gives two
    // digits and x = -0.35 times the icon width.
    switch (currentCoinValueCountDigits)
    {
      case 1:
        coinCountContainer.transform.localPosition = new Vector3(-coinIconSize.x * 0.7f, 0, -0.5f);
      break;
      
      case 2:
        coinCountContainer.transform.localPosition = new Vector3(-coinIconSize.x * 0.35f, 0, -0.5f);
      break;
      
      case 3:
        coinCountContainer.transform.localPosition = new Vector3(0, 0, -0.5f);
      break;
      
      case 4:
        coinCountContainer.transform.localPosition = new Vector3(coinIconSize.x * 0.35f, 0, -0.5f);
      break;
      
      case 5:
        coinCountContainer.transform.localPosition = new Vector3(coinIconSize.x * 0.7f, 0, -0.5f);
      break;
    }
  }

  private void ActivateHighScoreBadge()
  {
    highScoreBadge.SetActive(true);
    SoundManager.instance.PlaySingle(highScoreBadgeSound);
  }
}
