/*
 * Picks a congratulation line for the current score when the object starts and writes it into a
 * TextMeshPro text. Start walks the score thresholds from low to high, takes the first bracket the
 * score falls under, and hands that bracket's list to PickRandomMessage for a random entry.
 */
using UnityEngine;
using TMPro;

public class MessageManager : MonoBehaviour {

    public TextMeshPro messageText;

	// Use this for initialization
	public void Start () 
	{
        // Brackets are checked in order, so each bound is exclusive. A score of 750 fails the 250
        // and 500 tests, matches the 1000 test and gets one of three lines. Any score of 20000 or
        // more reaches the last bracket.
        if (GameManager.instance.score < 250)
        {
            string[] messages = new string[]{ "Nice Try!" };
            messageText.text = PickRandomMessage(messages);
        }
        else if (GameManager.instance.score < 500)
        {
            string[] messages = new string[]{ "Well Done!" };
            messageText.text = PickRandomMessage(messages);
        }
        else if (GameManager.instance.score < 1000)
        {
            string[] messages = new string[]{ "Great!", "Good Job!", "Very Good!" };
            messageText.text = PickRandomMessage(messages);
        }
        else if (GameManager.instance.score < 2500)
        {
            string[] messages = new string[]{ "Awesome!", "Superb!", "Wonderful!" };
            messageText.text = PickRandomMessage(messages);
        }
        else if (GameManager.instance.score < 5000)
        {
            string[] messages = new string[]{ "Amazing!", "Terrific!", "Outstanding!" };
            messageText.text = PickRandomMessage(messages);
        }
        else if (GameManager.instance.score < 10000)
        {
            string[] messages = new string[]{ "Excellent!", "Spectacular!", "Glorious!" };
            messageText.text = PickRandomMessage(messages);
        }
        else if (GameManager.instance.score < 20000)
        {
            string[] messages = new string[]{ "Unbelievable!", "Marvelous!", "Incredible!" };
            messageText.text = PickRandomMessage(messages);
        }
        else
        {
            string[] messages = new string[]{"Level GOD"};
            messageText.text = PickRandomMessage(messages);
        }
	}

    public string PickRandomMessage(string[] messageList)
    {
        // Random.Range with int arguments excludes the maximum, so the index runs from 0 to
        // Length-1 with equal odds. Single-entry brackets always return that entry.
        return messageList[Random.Range(0, messageList.Length)];
    }
}
