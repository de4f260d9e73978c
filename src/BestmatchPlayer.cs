using UnityEngine;

// Replays a recorded best chain in BestMatchScene.
public class BestmatchPlayer : MonoBehaviour
{
    public static BestmatchPlayer instance = null;

    // Filled by SaveLoadManager.LoadMatchSetup.
    public int score;
    public bool thereIsGift;
    public bool giftOpened;
    public bool brushWillBeUsed;
    public int matchChainLength;
    public int matchChainScore;
    public int giftIndex;
    public int giftScore;
    public int trashPrice;
    public int[,] savedRing;            // {xCoord, yCoord, innerCircleColor, outerRingColor}
    public int[,] savedUpcomingRing;    // rows 1-3: {index, innerCircleColor, outerRingColor}
    public int[] savedDroppedRing;      // {xCoord, yCoord, innerCircleColor, outerRingColor}

    public bool matchLoaded;
    bool matchPlaced;

    void Awake()
    {
        instance = this;
        // Loaded here, before GameManager.Start deletes the last game's best chain file.
        if (PlayerPrefs.GetInt("ShowAllTimeBestMatch") == 1)
        {
            matchLoaded = SaveLoadManager.LoadAllTimeBestMatchSetup();
        }
        else
        {
            matchLoaded = SaveLoadManager.LoadBestMatchSetup();
        }
    }

    void Update()
    {
        // Waits for GameManager.Start, which creates grids2D.
        if (matchPlaced || GameManager.instance == null || GameManager.instance.grids2D == null)
        {
            return;
        }
        matchPlaced = true;
        if (matchLoaded)
        {
            PlaceMatch();
        }
    }

    void PlaceMatch()
    {
        GameManager gameManager = GameManager.instance;
        GameController.instance.gameMode = GameMode.Match;
        gameManager.score = score;
        gameManager.trashPrice = trashPrice;
        gameManager.thereIsGift = thereIsGift;
        gameManager.giftOpened = giftOpened;
        gameManager.giftIndex = giftIndex;
        gameManager.giftScore = giftScore;

        // The board before the move, plus the recorded move: a painted ring or a dropped one.
        int numberRings = savedRing.GetLength(0);
        int[,] rings = new int[brushWillBeUsed ? numberRings : numberRings + 1, 5];
        for (int i = 0; i < numberRings; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                rings[i, j] = savedRing[i, j];
            }
            if (brushWillBeUsed && rings[i, 0] == savedDroppedRing[0] && rings[i, 1] == savedDroppedRing[1])
            {
                rings[i, 3] = savedDroppedRing[3];
            }
        }
        if (!brushWillBeUsed)
        {
            for (int j = 0; j < 4; j++)
            {
                rings[numberRings, j] = savedDroppedRing[j];
            }
        }
        gameManager.savedRing = rings;

        gameManager.savedUpcomingRing = new int[4, 4];
        for (int i = 1; i < 4; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                gameManager.savedUpcomingRing[i, j] = savedUpcomingRing[i, j];
            }
        }

        // GameManager's own load finds the match and runs the chain.
        gameManager.CreateGridCells();
        gameManager.LoadSavedGame();
        gameManager.home.SetActive(false);
    }
}
