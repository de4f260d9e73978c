/*
 * Shows GameManager.instance.totalCoinCount as text: once at Start, and again on each call to
 * UpdateCoinCountText.
 */
using UnityEngine;
using TMPro;

public class UIDisplayController : MonoBehaviour
{
    public TextMeshPro coinCountText;

    void Start()
    {
        UpdateCoinCountText();
    }

    public void UpdateCoinCountText()
    {
        coinCountText.text = GameManager.instance.totalCoinCount.ToString();
    }
}
