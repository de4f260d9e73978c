/*
 * Shows gift progress by scaling a fill transform along x, from empty through GameManager's gift
 * fraction to full.
 */
using UnityEngine;

public class CircularProgressBar : MonoBehaviour
{
    // The fill's x scale is the shown fraction, 0 to 1.
    public Transform fill;

    public void UpdateProgressBar()
    {
        // Float division of giftScore by giftTotal; for example, 3 of 10 gives a scale of 0.3.
        fill.localScale = new Vector3(GameManager.instance.giftScore / (float)GameManager.instance.giftTotal, 1f, 1f);
    }

    public void CompleteProgress()
    {
        fill.localScale = new Vector3(1f, 1f, 1f);
    }

    public void ResetProgressBar()
    {
        fill.localScale = new Vector3(0f, 1f, 1f);
    }
}
