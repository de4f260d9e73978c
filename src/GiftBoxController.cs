/*
 * Drives the gift box: ActivateGiftBox shows the ready state once GameManager reports a gift, and
 * a tap on the box either opens the gift or, when none is ready, fills in and opens the unlock
 * popup. Opening picks a prefab index, instantiates it hidden as a child of the box and reveals it
 * 0.15 s later. The GameManager flags thereIsGift and giftOpened gate each step. GiftController
 * calls RestartGiftCount once the gift has been used, which clears those flags and makes the box
 * tappable again. The firstGift/secondGift flags force fixed prefabs and tutorials on the first
 * two openings and are saved through SaveLoadManager.
 */
using UnityEngine;
using TMPro;

public class GiftBoxController : MonoBehaviour {

	public GameObject giftBoxOnImage;
	public GameObject giftBoxOffImage;
	public GameObject transparentLayer;
	public GameObject popupHammerGiftTutorial;
	public GameObject popupBrushGiftTutorial;

	/// <summary>
	/// Parallel prefab lists: the same index is used in both, so giftPrefabsHD needs at least as
	/// many entries as giftPrefabs.
	/// </summary>
	public GameObject[] giftPrefabs;
	public GameObject[] giftPrefabsHD;

	/// <summary>
	/// The spawned gift, kept so RevealGift can activate it after the delay started in OpenGiftBox.
	/// </summary>
	GameObject gift;

	public CircularProgressBar circularProgressBar;
	public ParticleSystem confettiFX;
	public ParticleSystem confettiRoundFX;
	public ParticleSystem puffFX;

	public AudioClip giftReadySound;
	public AudioClip giftOpenSound;

	public TextMeshPro unlockPriceText;
	public GameObject unlockPrice;
	public GameObject unlockFree;
	/// <summary>
	/// Progress flags: firstGift is cleared and secondGift set on the first opening, and secondGift
	/// is cleared on the next. oneLastGift only affects the tutorial hand.
	/// </summary>
	public bool firstGift = true;
	public bool secondGift = false;
	public bool oneLastGift = false;
	public bool giftUnlockIsFree = true;  // indicates whether the initial gift is unlocked for free or not

	Animator animator;
	CircleCollider2D giftBoxCollider;
	public SpriteRenderer tutorHandImage;
	public GameObject tutorHand;

	/// <summary>
	/// The handler is added on enable and removed on disable and destroy. Removing a handler that
	/// is not attached does nothing, so the double removal is harmless.
	/// </summary>
	void OnEnable ()
	{
		EasyTouch.On_TouchStart += On_TouchStart;
	}

	void OnDisable ()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
	}

	void OnDestroy()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
	}

	public void On_TouchStart (Gesture gesture)
	{        
		// EasyTouch reports every touch, so only touches that picked this box's own object are
		// handled.
		if (gesture.pickObject == gameObject) 
		{			
			if (GameManager.instance.thereIsGift == true) 
			{
				// Blocks a second opening while the current gift is still out; RestartGiftCount
				// clears the flag.
				if (GameManager.instance.giftOpened == false) 
				{
					// The upper bound is exclusive, so with 7 prefabs the index is 0 to 6. It is
					// stored in GameManager before OpenGiftBox may override it for the first two
					// gifts.
					int randomIndex = Random.Range (0, giftPrefabs.Length);
					GameManager.instance.giftIndex = randomIndex;
					OpenGiftBox (randomIndex);
						
				}

								
			} 
			else 
			{
                // With a paid unlock, the price label is moved and scaled for its digit count
                // before the text is set.
                if (giftUnlockIsFree == false)
                {
                    DetermineUnlockGiftPricePosition ();
                    unlockPriceText.text = GameManager.instance.unlockGiftPrice.ToString();
                }
                else
                {
                    unlockPrice.SetActive(false);
                    unlockFree.SetActive(true);
                }
                
                MenuController.instance.OpenPopupGift();
			}

		}


	}

	// Use this for initialization
	void Awake () {
        // Cached here, before any Start, because ActivateGiftBox and OpenGiftBox use both
        // components and can be called from other scripts.
        giftBoxCollider = gameObject.GetComponent<CircleCollider2D>();
        animator = gameObject.GetComponent<Animator>();
    }
	
	public void ActivateGiftBox(){
		if (GameManager.instance.thereIsGift == true) {			
			circularProgressBar.ResetProgressBar ();
			giftBoxOffImage.SetActive (false);
			giftBoxOnImage.SetActive (true);
			confettiFX.Play ();
			confettiRoundFX.Play ();
			animator.SetBool ("isActive", true);
			SoundManager.instance.PlaySingle (giftReadySound);

			// The hand prompt appears only for the very first gift or when oneLastGift is set.
			// RestartGiftCount hides it again.
			if (firstGift == true || oneLastGift == true) {
				PlayHandAnimation ();
			}

		}

	}

	public void OpenGiftBox(int giftIndex){
        // Set before anything else, so a touch arriving during the delayed reveal is ignored.
        GameManager.instance.giftOpened = true;
		animator.SetBool ("isActive", false);
		giftBoxOffImage.SetActive (false);
		giftBoxOnImage.SetActive (false);
		// The box stops receiving taps until RestartGiftCount turns the collider back on.
		giftBoxCollider.enabled = false;
		//open tutorial if it is first gift

		if (firstGift == true) 
		{
			tutorHand.SetActive (false);
			if (firstGift == true) {
				firstGift = false;
				secondGift = true;

				// Saved right after the flag change, so a restart will not show the first-gift
				// tutorial again.
				SaveLoadManager.SetPlayerInfo ();
			}

			// The random index passed in is replaced with a fixed one, and the hammer tutorial
			// popup follows 0.8 s later.
			giftIndex = 6;
			Invoke ("OpenHammerTutorial", 0.8f);				
		}
		else if(secondGift == true)
		{
            // Reached only on the opening after the first one, because the first-gift branch above
            // is an if/else pair with this one.
            secondGift = false;

            SaveLoadManager.SetPlayerInfo();
            giftIndex = 0;		// blue brush gift
            Invoke("OpenBrushTutorial", 0.8f);
        }
            
		// instantiate prefab
        GameObject giftPrefab; 
        // Example: a 4:3 screen gives 1.33, which is below 1.5, so the HD prefab is used; 16:9
        // gives 1.78, so the regular one is used.
        if(GameController.instance.deviceAspectRatio < 1.5)
        {
            giftPrefab = giftPrefabsHD [giftIndex];
        }
        else
        {
            giftPrefab = giftPrefabs[giftIndex];
        }
        
        // Parented to the box so that GiftController treats the box (its parent) as the "no
        // target" drop cell. Local z -1.5 draws it in front of the box.
        gift = Instantiate (giftPrefab, transform.position, Quaternion.identity);
        gift.transform.parent = transform;
		gift.transform.localPosition = new Vector3(0f,0f,-1.5f);
		// Kept hidden while the puff effect plays; RevealGift activates it.
		gift.SetActive (false);
		puffFX.Play ();
		SoundManager.instance.PlaySingle (giftOpenSound);
		Invoke ("RevealGift", 0.15f);
	}

	/// <summary>
	/// Called by GiftController after a paint or hammer action. It returns the box to the empty,
	/// tappable state.
	/// </summary>
	public void RestartGiftCount(){
		GameManager.instance.thereIsGift = false;
		GameManager.instance.giftOpened = false;
		giftBoxOffImage.SetActive (true);
		giftBoxCollider.enabled = true;
		if (oneLastGift == true) {
			oneLastGift = false;
			tutorHand.SetActive (false);
			// Restores the hand sprite that GiftController.PickUpGiftObject disabled during the
			// drag.
			tutorHandImage.enabled = true;
		}
	}

	public void RevealGift(){
		gift.SetActive (true);
	}

	public void PlayHandAnimation(){
		tutorHand.SetActive (true);
	}

	public void OpenHammerTutorial(){
		MenuController.instance.OpenPopupHammerGiftTutorial();
	}

	public void OpenBrushTutorial(){
		MenuController.instance.OpenPopupBrushGiftTutorial ();
	}

    /// <summary>
    /// Estimates the digit count by range: any price under 1000, including zero or negative values,
    /// counts as 3 digits, and anything from 1,000,000 up counts as 7.
    /// </summary>
    private void DetermineUnlockGiftPricePosition()
    {
        int digits;
        int price = GameManager.instance.unlockGiftPrice;
        if (price < 1000)
        {
            digits = 3;
        }
        else if (price >= 1000 && price < 10000)
        {
            digits = 4;
        }
        else if (price >= 10000 && price < 100000)
        {
            digits = 5;
        }
        else if (price >= 100000 && price < 1000000)
        {
            digits = 6;
        }
        else
        {
            digits = 7;
        }

        // Longer prices are shifted right and shrunk. Example: 2500 gives 4 digits and an x offset
        // of 0.1. 150000 gives 6 digits, an x offset of 0.26 and 0.8 scale.
        switch (digits)
        {
            case 3:
                unlockPrice.transform.localPosition = new Vector3(0f, 0f, 0f);
                break;
            case 4:
                unlockPrice.transform.localPosition = new Vector3(0.1f, 0f, 0f);
                break;
            case 5:
                unlockPrice.transform.localPosition = new Vector3(0.18f, 0f, 0f);
                unlockPrice.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                break;
            case 6:
                unlockPrice.transform.localPosition = new Vector3(0.26f, 0f, 0f);
                unlockPrice.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                break;
            case 7:
                unlockPrice.transform.localPosition = new Vector3(0.29f, 0f, 0f);
                unlockPrice.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                break;
        }
    }
}
