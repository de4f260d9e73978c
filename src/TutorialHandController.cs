/*
 * Runs the first-game tutorial by moving a hand sprite from the upcoming ring's position to each
 * cell listed in GameManager.targetCoordinates, one step at a time. StartTutorial runs once, keeps
 * the upcoming ring draggable and starts step 0. PlayTutorial is called with each next step number
 * and ends the tutorial when the number passes the last row.
 */
using System.Collections;
using UnityEngine;

public class TutorialHandController : MonoBehaviour
{
    public int tutorialNumber;
    public bool playTutorial;
    public GameObject tutorHand;
    public Vector3 startPosition;
    public bool playTutorialsFromSettingMenu;
    public GameObject popupTutorials;
    public GameObject transparentLayer;
    public float handMoveTime = 1f;
    public float handWaitTime = 0.5f;
    bool tutorialStarted;

    public void StartTutorial()
    {
        // MenuController.StartNewGame calls this again right after SetupTutorialBoard did.
        if (tutorialStarted)
        {
            return;
        }
        tutorialStarted = true;
        tutorialNumber = 0;
        GameObject upcomingRing = GameManager.instance.nextRing[1];
        // Every hand movement starts from where the upcoming ring was when the tutorial began.
        startPosition = upcomingRing.transform.position;
        // SetupTutorialBoard turned off the upcoming ring's collider; the ring must stay draggable.
        upcomingRing.GetComponent<RingObjectController>().ringCollider.enabled = true;
        GameManager.instance.SetupTutorialColliders(tutorialNumber);
        PlayTutorial(tutorialNumber);
    }

    public void PlayTutorial(int number)
    {
        tutorialNumber = number;
        // A step exists while the number is below the row count of targetCoordinates; for example,
        // with three rows, steps 0 to 2 play and 3 ends the tutorial.
        if (tutorialNumber < GameManager.instance.targetCoordinates.GetLength(0))
        {
            playTutorial = true;
            tutorHand.transform.position = startPosition;
            tutorHand.SetActive(true);
            // Stopped by name before restarting, so only one MoveHand loop runs.
            StopCoroutine("MoveHand");
            StartCoroutine("MoveHand");
        }
        else
        {
            // Past the last step: the board is freed and saved by GameManager.
            playTutorial = false;
            StopCoroutine("MoveHand");
            tutorHand.SetActive(false);
            GameController.instance.tutorialCompleted = true;
            // Saved immediately, so a completed tutorial stays completed on the next launch.
            PlayerPrefs.SetInt("tutorialCompleted", 1);
            PlayerPrefs.Save();
            GameManager.instance.exitingTutorial = true;
        }
    }

    IEnumerator MoveHand()
    {
        // Repeats the slide for as long as playTutorial stays true, rereading the step each loop,
        // so a new step number takes effect on the next pass.
        while (playTutorial)
        {
            int x = GameManager.instance.targetCoordinates[tutorialNumber, 0];
            int y = GameManager.instance.targetCoordinates[tutorialNumber, 1];
            Vector3 targetPosition = GameManager.instance.grids2D[x, y].transform.position;
            targetPosition.z = startPosition.z;
            float elapsedTime = 0f;
            while (elapsedTime < handMoveTime)
            {
                // Linear over handMoveTime seconds; with the default 1 s, the hand is halfway
                // after 0.5 s. It is then snapped to the target and waits handWaitTime.
                tutorHand.transform.position = Vector3.Lerp(startPosition, targetPosition, elapsedTime / handMoveTime);
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            tutorHand.transform.position = targetPosition;
            yield return new WaitForSeconds(handWaitTime);
        }
    }

    public void ShowTutorials()
    {
        popupTutorials.SetActive(true);
        transparentLayer.SetActive(true);
        MenuController.instance.currentPopup = "SettingTutorials";
        // Marks the game paused while the tutorials popup is open.
        GameController.instance.gameIsPaused = true;
    }

    public void CloseTutorials()
    {
        popupTutorials.SetActive(false);
        transparentLayer.SetActive(false);
        playTutorialsFromSettingMenu = false;
        // Closing the popup itself is handed to MenuController.
        MenuController.instance.ClosePopupTutorials();
    }
}
