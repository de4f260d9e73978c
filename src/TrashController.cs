/*
 * Opens the trash tutorial popup when this object is touched: the first touch while the tutorial
 * flag is on opens it, clears the flag and saves player info; after that, only two touches less
 * than two seconds apart open it.
 */
using UnityEngine;

public class TrashController : MonoBehaviour
{
    public float lastTapTime;

    public float currentTapTime;

    private void Start()
    {
        lastTapTime = 0;

        currentTapTime = Time.time;
    }


    private void OnEnable()
    {
        // Unsubscribed again in OnDisable and OnDestroy, so touches reach this handler only while
        // the object is enabled.
        EasyTouch.On_TouchStart += On_TouchStart;
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
    }

    private void OnDestroy()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
    }

    public void On_TouchStart(Gesture gesture)
    {
        if (gesture.pickObject == gameObject)
        {
            if (trashTutorialIsOn)
            {
                OpenTrashTutorialPopup();
                trashTutorialIsOn = false;
                // Runs after the flag is cleared because PlayerInfo copies trashTutorialIsOn from
                // the controller at save time.
                SaveLoadManager.SetPlayerInfo(); //update player data file
            }
            else
            {
                // For example, taps at 10.0s and 11.5s differ by 1.5 and open the popup, while a
                // next tap at 14.0s differs by 2.5 and does not.
                lastTapTime = currentTapTime;

                currentTapTime = Time.time;

                if (currentTapTime - lastTapTime < 2)
                {
                    OpenTrashTutorialPopup();
                }
            }
        }
    }

    public void OpenTrashTutorialPopup()
    {
        MenuController.instance.OpenPopupTrashTutorial();
    }

    public GameObject popupTrashTutorial;

    public GameObject transparentLayer;

    //if first game there is a trash tutorial inside the game scene
    public bool trashTutorialIsOn = true;
}
