/*
 * Runs a grid-based ring-dropping match game: it builds a 5×5 board of cells, fills it with new
 * random, saved or tutorial rings, and keeps a three-slot queue of upcoming rings. Each frame,
 * Update watches the flags set when a ring is dropped or painted. It registers the ring on the
 * board, checks its row and column for same-colored runs, and starts ExplodeMatches, which scores
 * and repeats match rounds, handles bombs, and then sets lookingForMatches back to false. Only
 * then do the end-of-move checks run: achievements, a full board ending the game, and periodic
 * saves. Colors and ring types for new rings come from random rules that depend on the current and
 * best scores. Coins, gifts, best-chain snapshots and player data pass through the static
 * SaveLoadManager calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Advertisements;

/// <summary>
/// A scene-level MonoBehaviour that other components reach through the static instance; most of its
/// public fields are flags and references that Update and the coroutines read and write across
/// frames.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first GameManager to wake; any later copy destroys its own GameObject in Awake,
    /// so this keeps pointing at the first one.
    /// </summary>
    public static GameManager instance = null;

    /// <summary>
    /// Raised once per match round inside ExplodeMatches, after the round's score has been added;
    /// subscribers use the parameterless MatchAction delegate declared at the end of the class.
    /// </summary>
    public static event MatchAction OnMatch;
    /// <summary>
    /// Raised once per pass of the bomb loop in ExplodeMatches, before rings flagged isBomb are
    /// marked willBeDetonated.
    /// </summary>
    public static event MatchAction OnBombExplosion;

    // Our GameObjects
    public GameObject home;
    /// <summary>
    /// Only its child CircleCollider2D is used: TurnOnColliders and TurnOffColliders look it up
    /// each call and store it in collidersToTurnoff[3].
    /// </summary>
    public GameObject upcomingRing;
    /// <summary>
    /// Running score for the current game; every change goes through UpdateScore so the text, gift
    /// progress and score achievements stay in step.
    /// </summary>
    public int score = 0;
    /// <summary>
    /// Points gathered toward the next gift; it grows only while no gift is pending and goes back
    /// to 0 when PrepareGift fires.
    /// </summary>
    public int giftScore = 0;

    // Variables that are used to determine the colors of the upcoming rings
    int innerCircleAppearingRate;
    /// <summary>
    /// Shared scratch fields for the colors of the ring being built; LoadNewBoard,
    /// CreateRandomlyFilledInCells and UpdateNextRings write them just before each
    /// InstantiateRingObject or InstantiateNextRing call.
    /// </summary>
    int innerCircleColorIndex;
    int outerRingColorIndex;
    /// <summary>
    /// Percent chances out of 100, reset by DetermineRingType on every call and then stacked as
    /// cumulative bands against one 0–99 roll.
    /// </summary>
    int stoneAppearingRate;
    int rainbowAppearingRate;
    int bombAppearingRate;
    /// <summary>
    /// Incremented when a Stone is queued and decremented, never below 0, for any other type; at 2
    /// or more, DetermineRingType sets the stone chance to 0 until enough non-stones have been
    /// queued.
    /// </summary>
    int stoneBalanceCounter = 0;
    /// <summary>
    /// Best score at which DetermineRandomnessRate and DetermineRingType switch to their harder
    /// tables.
    /// </summary>
    int highScoreThreshold = 2000;
    /// <summary>
    /// Score bands compared with strict less-than: a score of exactly 200 already falls into the
    /// second band.
    /// </summary>
    int scoreLevelOne = 200;
    int scoreLevelTwo = 400;
    int scoreLevelThree = 600;
    int scoreLevelFour = 1000;
    /// <summary>
    /// Each row is an {outer, inner} pair of color indexes, used by DetermineRingObjectColors when
    /// the randomness rate is 3; rate 4 reads the table below and rate 5 reads the last one.
    /// </summary>
    int[,] initialControlledColorPairs = new int[,] { { 2, 1 }, { 2, 3 }, { 2, 4 }, { 2, 5 } };
    int[,] controlledColorPairs = new int[,] { { 4, 1 }, { 4, 2 }, { 4, 3 }, { 4, 5 }, { 5, 1 }, { 5, 2 }, { 5, 3 }, { 5, 4 } };
    int[,] lastControlledColorPairs = new int[,] { { 2, 1 }, { 2, 3 }, { 2, 4 }, { 2, 5 }, { 3, 1 }, { 3, 2 }, { 3, 4 }, { 3, 5 }, { 1, 2 }, { 1, 3 }, { 1, 4 }, { 1, 5 } };
    /// <summary>
    /// Holds the last pair returned by DetermineRingObjectColors, which builds a new array on each
    /// call, so this field ends up referring to that returned array.
    /// </summary>
    int[] ringObjectColors = new int[2];
 
    //Variables specific to Gifts
    public bool thereIsGift;
    /// <summary>
    /// Shows, opens and tracks the gift box; Update also reads its oneLastGift flag to give one
    /// more move when the board fills.
    /// </summary>
    public GiftBoxController giftBoxController;
    /// <summary>
    /// Passed to OpenGiftBox when a saved game says the gift was already opened, and copied into
    /// the match snapshot.
    /// </summary>
    public int giftIndex;
    public bool giftOpened;
    /// <summary>
    /// Number of score points, counting drop increments and bonuses, needed to fill the progress
    /// bar once.
    /// </summary>
    public int giftTotal = 300;
    public int unlockGiftPrice = 500;

    // Variables specific to screen aspect ratio and positioning
    Vector2 worldSize;
    /// <summary>
    /// Below 1.5, rings use the HD prefab and the queue is drawn at half scale.
    /// </summary>
    double deviceAspectRatio;
    /// <summary>
    /// Multiplier for queued ring sizes: 0.5 when the aspect ratio is below 1.5, otherwise 1.
    /// </summary>
    float scaleFactor;
    public GameObject topBand;
    public SpriteRenderer topBandImage;
    public GameObject topBandWithAds;
    public SpriteRenderer topBandWithAdsImage;
    public GameObject bottomLeftCorner;
    public SpriteRenderer bottomLeftCornerImage;
    public GameObject bottomRightCorner;
    public SpriteRenderer bottomRightCornerImage;

    // Variables specific to the game board structure
    public GridManager[,] grids2D;
    public GameObject gridPrefab;
    public GameObject ringPrefab;
    public GameObject ringPrefabHD;
    /// <summary>
    /// Scratch reference reused for each cell instance inside CreateGridCells.
    /// </summary>
    GameObject gridCell;
    /// <summary>
    /// Parent of every grid cell; CreateGridCells moves it after the cells are attached, so the
    /// whole board shifts together.
    /// </summary>
    public Transform grid;
    public int gridWidth = 5;
    public int gridHeigth = 5;
    /// <summary>
    /// In CreateGridCells, spaceBetweenRows widens the x step and spaceBetweenColumns widens the y
    /// step.
    /// </summary>
    public float spaceBetweenRows = 0.1f;
    public float spaceBetweenColumns = 0.1f;
    /// <summary>
    /// Rings placed on a new board; CreateRandomlyFilledInCells keeps them from touching each other
    /// side by side.
    /// </summary>
    public int numberOfFilledInCells = 3;
    GameObject ringObject;                  // New ring object
    public Color[] colorArray;              // Array to hold color options to use during ring creation
    /// <summary>
    /// Slots 1 to 3 are used and slot 0 stays empty: slot 1 holds the draggable ring at full size,
    /// and slots 2 and 3 hold smaller previews.
    /// </summary>
    public GameObject[] nextRing = new GameObject[4];               // Array to hold the next ring object
    public Transform[] nextRingTransform = new Transform[4];        // Position of the next ring object
    /// <summary>
    /// Type picked for the ring entering slot 3; LoadUpcomingRings reuses it as a scratch variable.
    /// </summary>
    RingType nextRingType;
    /// <summary>
    /// Local z given to queued rings inside their slot transform.
    /// </summary>
    float posDepth = -1f;

    // Variables used to control the game flow
    public bool paused;
    /// <summary>
    /// Once true, Update skips all move handling until something else clears it.
    /// </summary>
    public bool gameEnded;
    /// <summary>
    /// Consumed by Update: the first frame it is true, the flag is cleared and the ring in
    /// droppedRingObject is put on the board.
    /// </summary>
    public bool objectDropped = false;
    /// <summary>
    /// While true at the end of the match rounds, ExplodeMatches keeps running bomb passes; each
    /// pass clears it first.
    /// </summary>
    public bool thereIsBomb;
    public RingObjectController droppedRingObject;
    /// <summary>
    /// Painting handling in Update runs only in a frame where objectDropped is false, and it checks
    /// paintedRingObject for matches.
    /// </summary>
    public bool brushIsUsed;
    public RingObjectController paintedRingObject;
    /// <summary>
    /// True from the start of a move until ExplodeMatches finishes; Update holds back all
    /// end-of-move checks while it is set.
    /// </summary>
    public bool lookingForMatches;
    /// <summary>
    /// Set at the end of ExplodeMatches; nothing in this class clears it, so after the first
    /// finished move the end-of-move checks run on every frame in which no match search is running.
    /// </summary>
    public bool doEndOfMoveChecks;
    public bool animationIsPlaying;
    /// <summary>
    /// Smallest row or column run, counting the ring being checked, that counts as a match; it is
    /// also the zero point of the squared bonus term in CalculateScoreIncrement.
    /// </summary>
    public int minMatch = 3;
    /// <summary>
    /// Board-wide flag set by the row/column filter whenever any run reaches minMatch;
    /// ExplodeMatches keeps looping while a rescan sets it again.
    /// </summary>
    public bool isMatched;
    /// <summary>
    /// Scratch lists, cleared and reused on every check so no list is allocated per call.
    /// </summary>
    List<RingObjectController> rMatchList = new List<RingObjectController>();
    List<RingObjectController> rowList = new List<RingObjectController>();
    List<RingObjectController> columnList = new List<RingObjectController>();
    /// <summary>
    /// Every ring on the board, in the order it was added; a full game-over check compares its
    /// count with gridWidth × gridHeigth.
    /// </summary>
    public List<RingObjectController> ringsOnBoard = new List<RingObjectController>();
    public List<RingObjectController> stonesOnBoard = new List<RingObjectController>();
    /// <summary>
    /// Same rings as ringsOnBoard, looked up by [x, y].
    /// </summary>
    public RingObjectController[,] ringsOnBoard2D;

    // Variables to store sound effects
    public AudioClip matchMadeSound;
    public AudioClip bombExplosionSound;
    public AudioClip gameOverSound;
    public AudioClip bonusSound;
    public AudioClip bonusAddSound;

    //WaitForSeconds variables to slow down the explosion 
    WaitForSeconds delayBeforeExplodingMatches = new WaitForSeconds(0.1f);
    WaitForSeconds delayBetweenMatches = new WaitForSeconds(0.5f);
    WaitForSeconds delayBetweenBonusUpdates = new WaitForSeconds(0.5f);
    WaitForSeconds delayBeforeExplodingBombs = new WaitForSeconds(0.5f);
    WaitForSeconds delayBetweenBombExplosions = new WaitForSeconds(0.8f);

    // Variables used to determine the score increase from the first move
    int matchMultiplier = 5;            // The primary multiplier for increasing the score
    int bonusMultiplier = 5;            // The secondary multiplier for increasing the score from matching 4 or more rings
    int fixedIncrement = 3;             // Increase to the score from dropping a ring without matching
    int matchRound = 1;                 // Holds the value of the current matched round (e.g. Round 1, Round 2,...)
    int roundMultiplier = 2;            // Each subsequent round multiplies the score by this value
    /// <summary>
    /// Indexed by matchRound: rounds 0 and 1 earn nothing, round 2 shows 25 and round 3 shows 100.
    /// Fifteen entries, so the last value is 5000.
    /// </summary>
    int[] bonusList = { 0, 0, 25, 100, 250, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000 };

    // Variables specific to the scoreboard UI
    public TextMeshPro scoreText;
    /// <summary>
    /// Coins earned by this game, set by CalculateCoins and doubled by DoubleCoins.
    /// </summary>
    public int currentCoinCount;
    public int totalCoinCount;
    public int maximumScore;
    public int maximumArcadeScore;
    public TextMeshPro trashPriceText;
    public TextMeshPro coinCountText;
    public TextMeshPro maximumScoreText;
    public TextMeshPro currentCoinText;
    public UIDisplayController homeDisplay;

    // Variables specific to the bonus score
    public GameObject bonusScore;
    public Animator bonusScoreAnimator;
    public Animator scoreAnimator;
    public TextMeshPro bonusScoreText;

    // Variables specific to circular progress bar
    public CircularProgressBar circularProgressBar;

    // Variables specific to game over
    public bool highScoreAchieved;
    public GameObject popupDoubleCoins;
    public GameObject popupGameOver;
    public GameObject transparentLayer;
    public GameObject doubleCoinText;
    public GameObject doubleCoinAgainText;
    public GameObject pauseButton;
    public SpriteRenderer pauseButtonSprite;
    public GameObject scoreContainer;
    public GameObject maximumScoreContainer;
    public GameObject coinCountContainer;

    // Variables specific to tutorial
    public TrashController trashController;
    public TutorialHandController tutorial;
    /// <summary>
    /// Loops over this array stop at Length - 1, so only the first three entries are toggled that
    /// way; entry 3 is refilled from upcomingRing each time colliders are switched.
    /// </summary>
    public CircleCollider2D[] collidersToTurnoff = new CircleCollider2D[4];
    /// <summary>
    /// While true, the next dropped ring triggers ExitTutorial, and the next idle frame saves once
    /// and clears the flag.
    /// </summary>
    public bool exitingTutorial;

    // Store variables in an array so that the saved state of the game board may be easily reloaded between plays
    public int[,] savedRing;
    /// <summary>
    /// Rows 1 to 3 are read as {slot, inner color, outer color, type code}; row 0 is not read.
    /// </summary>
    public int[,] savedUpcomingRing;
    /// <summary>
    /// Score at the last autosave; Update saves again once the score passes it by more than
    /// deltaScoreForSaving.
    /// </summary>
    int lastScoreBeforeSaving;
    /// <summary>
    /// Fixed tutorial board: each row is {x, y, inner color, outer color}.
    /// </summary>
    public int[,] tutorialRing = new int[,] {{1, 4, 0, 2},{2, 4, 4, 2},{3, 4, 0, 4},{4, 4, 0, 4},{1, 1, 0, 1},{3, 1, 0, 1}};
    /// <summary>
    /// Rows are {slot, inner color, outer color} for queue slots 1 to 3.
    /// </summary>
    public int[,] tutorialUpcomingRing = new int[,] { { 1, 0, 1 }, { 2, 5, 2 }, { 3, 2, 5 } };

    // Variables specific to match chain
    int chainLength;
    public bool achievementDoubleChainUnlocked;
    public bool achievementTripleChainUnlocked;
    public bool achievementFourChainUnlocked;
    public bool achievementFiveChainUnlocked;
    public bool achievementSixChainUnlocked;
    public bool achievementSevenChainUnlocked;
    public bool achievementEightChainUnlocked;
    public bool achievementNineChainUnlocked;
    public bool achievement1KUnlocked;
    public bool achievement2500Unlocked;
    public bool achievement5KUnlocked;
    public bool achievement10KUnlocked;
    public bool achievement20KUnlocked;
    public bool achievement30KUnlocked;
    public bool achievement40KUnlocked;
    public bool achievement50KUnlocked;
    public bool achievementCleanSlateUnlocked;

    public bool doubleCoins;
    /// <summary>
    /// Points earned by the move that set the current session's best chain, used to break ties
    /// between equal chain lengths.
    /// </summary>
    int bestMatchChainScore;
    /// <summary>
    /// Copy of the pre-move board and state for the best chain so far, filled by
    /// WriteBestMatchSetup.
    /// </summary>
    public MatchSetup bestMatchSetup = new MatchSetup();
    /// <summary>
    /// Starting at 2 means a later move only counts as a session best if it has at least 2 rounds
    /// and more points, or 3 or more rounds.
    /// </summary>
    public int bestMatchCount = 2;
    public int allTimeBestMatchChainScore;
    public int allTimeBestMatchCount = 2;
    /// <summary>
    /// Score just before a move's drop increment, so chain points include the fixed drop points as
    /// well as every round and bonus.
    /// </summary>
    int scoreBeforeMatch;
    /// <summary>
    /// The tempMatch fields hold a snapshot of the state before each Classic-mode move; only when
    /// that move sets a new best chain are they copied into bestMatchSetup.
    /// </summary>
    public int tempMatchScore;
    public int tempMatchCoinCount;
    public int tempMatchMaximumScore;
    public bool tempMatchThereIsGift;
    public bool tempMatchGiftOpened;
    public int tempMatchGiftIndex;
    public int tempMatchGiftScore;
    public int tempMatchGiftTotal;
    public int tempMatchTrashPrice;
    public int[,] tempMatchSavedRing;
    public int[,] tempMatchSavedUpcomingRing;
    public bool tempMatchBrushWillBeUsed;
    public int[] tempMatchDroppedRing = new int[4];
    public int tempMatchColorToPaint;
    /// <summary>
    /// Cost of the trash action in coins; UpdateCoinCount doubles it after each use, for example
    /// 250, 500, 1000.
    /// </summary>
    public int trashPrice = 250;

    /// <summary>
    /// Score gain that triggers an autosave.
    /// </summary>
    int deltaScoreForSaving = 250;
    public bool showAds = true;


    /// <summary>
    /// Keeps a single GameManager: the first instance claims the static slot and any later one
    /// removes itself.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Loads player data, sizes the UI to the screen, and allocates the board arrays; the board
    /// itself is built later by RestartGame, which Update calls.
    /// </summary>
    void Start()
    {
        // Save-data calls run first, before the coin, best-score and price texts below are filled
        // from these fields.
        SaveLoadManager.ClearBestMatchData();
        SaveLoadManager.GetPlayerInfo();
        SaveLoadManager.CheckAllTimeBestMatchData();
        worldSize = GameController.instance.worldSize;
        deviceAspectRatio = GameController.instance.deviceAspectRatio;
        // Taller-than-wide ratios of 1.5 and above keep full-size queued rings; narrower screens
        // halve them.
        if (deviceAspectRatio < 1.5) { scaleFactor = 0.5f; }
        else { scaleFactor = 1f; }
        // The ad-sized top band appears only after the tutorial is completed and with ads on;
        // otherwise the plain band is used.
        if (GameController.instance.tutorialCompleted)
        {
            if (showAds)
            {
                SetupTopBandWithAds();
            }
            else
            {
                SetupTopBand();
            }
        }
        else { SetupTopBand(); }
        SetupBottomLeftCorner();
        SetupBottomRightCorner();
        SetupUI();
        // All input colliders stay off until SetupBoard or the tutorial turns them on.
        for (int i = 0; i < collidersToTurnoff.Length-1; i++) { collidersToTurnoff[i].enabled = false; }
        coinCountText.text = totalCoinCount.ToString();
        if (GameController.instance.gameMode == GameMode.Arcade) 
        { 
            maximumScoreText.text = maximumArcadeScore.ToString(); 
        }
        else { 
            maximumScoreText.text = maximumScore.ToString(); 
        }
        scoreText.text = score.ToString();
        trashPriceText.text = trashPrice.ToString();

        // Allocated here, so the grids2D[0,0] check in Update sees null until CreateGridCells has
        // filled the cells.
        grids2D = new GridManager[gridWidth, gridHeigth];
        ringsOnBoard2D = new RingObjectController[gridWidth, gridHeigth];
    }
    /// <summary>
    /// Drives each move as a small state machine: a drop or paint starts a match search, and once
    /// lookingForMatches is false again the end-of-move checks run. Because ExplodeMatches is a
    /// coroutine, those checks can fall several frames after the drop.
    /// </summary>
    private void Update()
    {
        // Restart is asked for through GameController's flag, or, on the next line, by the home
        // screen being hidden while no board exists yet.
        if (GameController.instance.gameIsRestarted)
        {
            RestartGame();
        }
        if (home.activeInHierarchy == false && grids2D[0,0] == null) { RestartGame(); }
        if (GameController.instance.gameInProgress && !gameEnded)
        {
            if (objectDropped)
            {
                objectDropped = false;
                // Captured before the drop increment, so the chain score of this move includes the
                // 3 fixed points.
                scoreBeforeMatch = score;
                UpdateScore(fixedIncrement);
                // Shifts the queue and creates the new slot-3 ring before the snapshot, so the
                // snapshot records the queue as it looks after this drop.
                UpdateNextRings();
                if(GameController.instance.gameMode == GameMode.Classic)
                {
                    tempMatchBrushWillBeUsed = false;
                    // Runs before the dropped ring is added to ringsOnBoard, so the snapshot's
                    // board leaves it out and tempMatchDroppedRing records it on its own.
                    WriteTempMatchSetup();
                }
                int xCoord = droppedRingObject.xCoord;
                int yCoord = droppedRingObject.yCoord;
                // Registers the ring in the 2D map, the flat list and its cell, then links it both
                // ways with its neighbors so match searches can walk from it.
                ringsOnBoard2D[xCoord, yCoord] = droppedRingObject;
                ringsOnBoard.Add(droppedRingObject);
                grids2D[xCoord, yCoord].ringWithin = droppedRingObject;
                droppedRingObject.CreateNeighborList();
                for (int n = 0; n < droppedRingObject.neighbors.Count; n++)
                {
                    droppedRingObject.neighbors[n].AddNeighbor(droppedRingObject);
                }
                if (exitingTutorial)
                {
                    ExitTutorial();
                }
                // Dropped stones skip matching; lookingForMatches then stays false and the
                // end-of-move checks can run in this same frame.
                if (droppedRingObject.type != RingType.Stone)
                {
                    CheckMatch(droppedRingObject);
                    lookingForMatches = true;
                    // With no match and no bomb, ExplodeMatches reaches its end without yielding,
                    // so it resets lookingForMatches before the idle check below runs in this same
                    // frame.
                    StartCoroutine(ExplodeMatches());
                }
            }
            else if (brushIsUsed)
            {
                // Same match path as a drop, but no fixed increment and no queue shift; the
                // painted ring was already on the board.
                brushIsUsed = false;
                scoreBeforeMatch = score;
                CheckMatch(paintedRingObject);
                lookingForMatches = true;
                StartCoroutine(ExplodeMatches());
            }
            if (lookingForMatches == false)
            {
                if (exitingTutorial)
                {
                    // Saves once after the first move following the tutorial has finished
                    // resolving.
                    SaveLoadManager.SetPlayerInfo();
                    SaveLoadManager.SaveGame();
                    exitingTutorial = false;
                }
                if (doEndOfMoveChecks)
                {
                    if (GameController.instance.gameMode == GameMode.Classic)
                    {
                        // Check if Chain-related achievements have been unlocked (in Classic Mode)
                        if (!achievementNineChainUnlocked) { CheckChainLength(); }
                        // Check if Clean Slate has been unlocked (in Classic Mode);
                        if (!achievementCleanSlateUnlocked && ringsOnBoard.Count == 0)
                        {
                            achievementCleanSlateUnlocked = true;
                            GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_CLEAN_SLATE");
                        }
                    }
                    // Check if the game has ended
                    if (ringsOnBoard.Count == gridHeigth * gridWidth)
                    {
                        // A full board does not end the game while a gift is pending or its unlock
                        // is free; the first time, oneLastGift is set and the hint hand shown.
                        if (thereIsGift || giftBoxController.giftUnlockIsFree)
                        {
                            if (!giftBoxController.oneLastGift)
                            {
                                giftBoxController.oneLastGift = true;
                                giftBoxController.tutorHand.SetActive(true);
                            }
                        }
                        else
                        {
                            // gameEnded stops further move handling right away; EndGame runs 0.5 s
                            // later through Invoke.
                            gameEnded = true;
                            GameController.instance.gameInProgress = false;
                            TurnOffColliders();
                            Invoke("EndGame", 0.5f);
                        }
                    }
                    // For example, with the last save at 0, a score of 260 saves and records 260;
                    // the next save then needs more than 510.
                    if (score - lastScoreBeforeSaving > deltaScoreForSaving)
                    {
                        lastScoreBeforeSaving = score;
                        SaveLoadManager.SetPlayerInfo();
                        SaveLoadManager.SaveGame();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Hides the ad band and puts the plain band's top edge at the top of the world: with a world
    /// height of 10 and a band height of 1, y = 5 - 0.5 = 4.5.
    /// </summary>
    public void SetupTopBand()
    {
        topBand.SetActive(true);
        topBandWithAds.SetActive(false);
        Vector3 topBandSize = topBandImage.bounds.size;
        topBand.transform.position = new Vector3(0f, worldSize.y * 0.5f - topBandSize.y * 0.5f, 0f);
    }
    /// <summary>
    /// Same top-edge placement as SetupTopBand, but for the taller band that leaves room for a
    /// banner.
    /// </summary>
    public void SetupTopBandWithAds()
    {
        topBand.SetActive(false);
        topBandWithAds.SetActive(true);
        Vector3 topBandWithAdsSize = topBandWithAdsImage.bounds.size;
        topBandWithAds.transform.position = new Vector3(0f, worldSize.y * 0.5f - topBandWithAdsSize.y * 0.5f, 0f);
    }
    /// <summary>
    /// Places the HUD under the plain top band's height whichever band is showing: yHeight is that
    /// band's height plus 40% of the pause button height. The pause button sits at the left edge,
    /// the coin and best-score boxes are stacked at the right, and the score is centred.
    /// </summary>
    public void SetupUI()
    {
        Vector3 topBandSize = topBandImage.bounds.size;
        Vector3 pauseButtonSize = pauseButtonSprite.bounds.size;
        float yHeight = topBandSize.y + pauseButtonSize.y * 0.40f;
        float xOffset = pauseButtonSize.x * 0.4f;
        pauseButton.transform.position = new Vector3(-worldSize.x * 0.5f + xOffset + pauseButtonSize.x * 0.5f, worldSize.y * 0.5f - yHeight - pauseButtonSize.y * 0.5f, -0.5f);
        coinCountContainer.transform.position = new Vector3(worldSize.x * 0.5f - xOffset - pauseButtonSize.x * 1.3f, worldSize.y * 0.5f - yHeight - pauseButtonSize.y * 0.4f, -0.5f);
        maximumScoreContainer.transform.position = new Vector3(worldSize.x * 0.5f - xOffset - pauseButtonSize.x * 1.3f, worldSize.y * 0.5f - yHeight - pauseButtonSize.y * 1.35f, -0.5f);
        scoreContainer.transform.position = new Vector3(0f, worldSize.y * 0.5f - yHeight - pauseButtonSize.y * 0.75f, -0.5f);
    }
    /// <summary>
    /// Anchors the sprite so its bottom-left corner meets the world's bottom-left corner.
    /// </summary>
    public void SetupBottomLeftCorner()
    {
        Vector3 bottomLeftCornerSize = bottomLeftCornerImage.bounds.size;
        bottomLeftCorner.transform.position = new Vector3(-worldSize.x * 0.5f + bottomLeftCornerSize.x * 0.5f, -worldSize.y * 0.5f + bottomLeftCornerSize.y * 0.5f, 0f);
    }

    /// <summary>
    /// Anchors the sprite so its bottom-right corner meets the world's bottom-right corner.
    /// </summary>
    public void SetupBottomRightCorner()
    {
        Vector3 bottomRightCornerSize = bottomRightCornerImage.bounds.size;
        bottomRightCorner.transform.position = new Vector3(worldSize.x * 0.5f - bottomRightCornerSize.x * 0.5f, -worldSize.y * 0.5f + bottomRightCornerSize.y * 0.5f, 0f);
    }
    /// <summary>
    /// Builds the fixed tutorial board and queue, then turns input off so TutorialHandController
    /// and SetupTutorialColliders decide which cell can be used.
    /// </summary>
    public void SetupTutorialBoard()
    {
        CreateGridCells();
        int tutorialRingLength = tutorialRing.GetLength(0);
        for (int i = 0; i < tutorialRingLength; i++)
        {
            int xPos = tutorialRing[i, 0];
            int yPos = tutorialRing[i, 1];
            int innerCircleColorIndex = tutorialRing[i, 2];
            int outerRingColorIndex = tutorialRing[i, 3];
            InstantiateRingObject(xPos, yPos, innerCircleColorIndex, outerRingColorIndex, RingType.Regular);
        }
        // Column 0 of each row supplies the queue slot (1, 2, 3), so slot 0 is never filled.
        for (int i = 0; i < 3; i++)
        {
            InstantiateNextRing(tutorialUpcomingRing[i, 0], tutorialUpcomingRing[i, 1], tutorialUpcomingRing[i, 2], RingType.Regular);
        }
        TurnOffColliders();
        tutorial.StartTutorial();
    }

    // Method: SetupBoard()
    // Called by: GameManager.RestartGame()
    // Purpose: Controls the setup of the board depending on whether the player is starting a New Game or Continuing where they last left off.
    public void SetupBoard()
    {
        // Create the grid cells on which rings will sit, need to do this for new games as well as saved games 
        CreateGridCells();

        // If the player has just started a New Game or if this is the first game they've played, load a new randomly generated board containing three color rings
        if (SaveLoadManager.LoadSavedGame() == false)
        {
            LoadNewBoard();
        }
        // Otherwise, read in all the rings, their positions, colors, and display properties from the last saved game data
        else
        {
            LoadSavedGame();
        }
        // The banner is requested only when this is not the player's first game and ads are on;
        // EndGame removes it under the same condition.
        if (GameController.instance.firstGame == false && showAds)
        {
            AdManager.instance.RequestBanner();
        }
        // Enable ring collider and drag so that the player can drop rings
        TurnOnColliders();
        // The arcade tutorial popup opens over the board already built, on any setup while that
        // tutorial is not marked completed.
        if(GameController.instance.gameMode == GameMode.Arcade && GameController.instance.tutorialArcadeCompleted == false)
        {
            MenuController.instance.OpenPopupArcadeTutorial();
        }
    }

    // Method: LoadNewBoard()
    // Called by: (1) GameManager.SetupBoard()
    // Purpose: To load a new ring board and associated control variables in three stages, (1) display maximum score 
    // (2) fill in cells with rings, and (3) populate the Upcoming Ring holder with rings.
    public void LoadNewBoard()
    {
        if (GameController.instance.gameMode == GameMode.Arcade)
        {
            maximumScoreText.text = maximumArcadeScore.ToString();
        }
        else
        {
            maximumScoreText.text = maximumScore.ToString();
        }
        // Arcade boards start with stones and Classic boards with random colored rings.
        CreateRandomlyFilledInCells(numberOfFilledInCells);
        // Generating 3 new rings in Upcoming Ring holder
        for (int j = 1; j <= 3; j++)
        {
            // Each queue ring draws colors using the current score and the Classic best score; at
            // a score of 0 that gives rate 3, or rate 5 once maximumScore is at least 2000.
            ringObjectColors = DetermineRingObjectColors(score, maximumScore, highScoreThreshold);
            innerCircleColorIndex = ringObjectColors[0];
            outerRingColorIndex = ringObjectColors[1];

            InstantiateNextRing(j, innerCircleColorIndex, outerRingColorIndex, RingType.Regular);
        }
    }

    // Method: RestartGame()
    // Called by: GameManager.Update, before a new game or a saved game is loaded.
    // Purpose: To reset legacy game values before starting new game
    public void RestartGame()
    {
        // Clears the restart request so Update does not rebuild again next frame, and marks a game
        // as running and unpaused before the board is built.
        home.SetActive(false);
        GameController.instance.gameIsRestarted = false;
        GameController.instance.gameIsNew = false;
        GameController.instance.gameInProgress = true;
        GameController.instance.gameIsPaused = false;
        if (GameController.instance.tutorialCompleted)
        {
            SetupBoard();
        }
        else
        {
            SetupTutorialBoard();
        }
    }

    // Method: CreateGridCells()
    // Called by: GameManager.SetupBoard() and GameManager.SetupTutorialBoard()
    // Purpose: To setup the grid cells that will house the ring objects
    public void CreateGridCells()
    {
        // With a step of 1 + 0.1 per cell, the five columns sit at x = -2.2, -1.1, 0, 1.1 and 2.2,
        // so the board is centred on 0; rows are spaced the same way.
        Vector3 originPosition = new Vector3(-2.2f, -2.2f, 0);
        for (int i = 0; i < gridHeigth; i++)
        {
            for (int j = 0; j < gridWidth; j++)
            {
                float posX = originPosition.x + j + (spaceBetweenRows * j);
                float posY = originPosition.y + i + (spaceBetweenColumns * i);
                gridCell = Instantiate(gridPrefab, new Vector3(posX, posY, 0), Quaternion.identity);
                gridCell.name = "Grid_" + j + "_" + i;
                gridCell.transform.parent = grid;
                GridManager gM = gridCell.GetComponent<GridManager>();
                gM.xCoord = j;
                gM.yCoord = i;
                // Stored as [column, row], matching the xCoord and yCoord given to the cell.
                grids2D[j, i] = gM;
            }
        }
        // Moving the parent after the cells are attached moves the whole board up by 3.5% of the
        // world height.
        grid.transform.position = new Vector3(0f, worldSize.y * 0.035f, 0f);
    }

    // Method: CreateRandomlyFilledInCells()
    // Called by: (1) GameManager.LoadNewBoard()
    // Purpose: To randomly choose the cells to fill with rings used to house the initial rings
    void CreateRandomlyFilledInCells(int numberOfFilledInCells)
    {
        // Starts with every cell as a candidate.
        List<Vector2> gridEmptyCellList = new List<Vector2>();
        for (int i = 0; i < gridHeigth; i++)
        {
            for (int j = 0; j < gridWidth; j++)
            {
                gridEmptyCellList.Add(new Vector2(j, i));
            }
        }

        List<Vector2> neighborCellList = new List<Vector2>();
        List<Vector2> gridFilledCellList = new List<Vector2>();
        Vector2 filledCell;
        // Each pick removes the chosen cell and its up-to-four side neighbors from the candidates,
        // so no two starting rings touch side by side; three picks remove at most 15 of the 25
        // cells.
        for (int i = 0; i < numberOfFilledInCells; i++)
        {
            // Random.Range with int arguments excludes the maximum, so this index is always within
            // the list.
            int randomCellIndex = Random.Range(0, gridEmptyCellList.Count);
            filledCell = gridEmptyCellList[randomCellIndex];
            int filledCellX = (int)filledCell.x;
            int filledCellY = (int)filledCell.y;
            gridFilledCellList.Add(filledCell);
            // Vector2 equality compares components, so Remove and Contains find a cell by its
            // coordinates.
            gridEmptyCellList.Remove(filledCell);
            neighborCellList.Clear();
            if (filledCellX - 1 >= 0)
            {
                neighborCellList.Add(new Vector2(filledCellX - 1, filledCellY));
            }
            if (filledCellX + 1 < gridWidth)
            {
                neighborCellList.Add(new Vector2(filledCellX + 1, filledCellY));
            }
            if (filledCellY - 1 >= 0)
            {
                neighborCellList.Add(new Vector2(filledCellX, filledCellY - 1));
            }
            if (filledCellY + 1 < gridHeigth)
            {
                neighborCellList.Add(new Vector2(filledCellX, filledCellY + 1));
            }

            for (int j = 0; j < neighborCellList.Count; j++)
            {
                if (gridEmptyCellList.Contains(neighborCellList[j]))
                {
                    gridEmptyCellList.Remove(neighborCellList[j]);
                }
            }
        }
        for (int i = 0; i < gridFilledCellList.Count; i++)
        {
            int xPos = (int)gridFilledCellList[i].x;
            int yPos = (int)gridFilledCellList[i].y;
            // Arcade fills the chosen cells with stones that use color index 0 for both parts;
            // Classic uses random colors from the current score rules.
            if (GameController.instance.gameMode == GameMode.Arcade)
            {
                innerCircleColorIndex = 0;
                outerRingColorIndex = 0;
                RingType ringType = RingType.Stone;
                InstantiateRingObject(xPos, yPos, innerCircleColorIndex, outerRingColorIndex, ringType);
            }
            else
            {
                ringObjectColors = DetermineRingObjectColors(score, maximumScore, highScoreThreshold);
                innerCircleColorIndex = ringObjectColors[0];
                outerRingColorIndex = ringObjectColors[1];
                RingType ringType = RingType.Regular;
                InstantiateRingObject(xPos, yPos, innerCircleColorIndex, outerRingColorIndex, ringType);
            }
        }
    }

    // Method: DetermineRingObjectColors()
    // Called by: (1) GameManager.LoadNewBoard() and (2) GameManager.UpdateNextRings()
    // Purpose: To determine the randomness rate for creating the inner circle and outer ring
    // indicates the rate at which the ring inner circle and outer ring are the same color. This rate increases with score.
    public int[] DetermineRingObjectColors(int score, int maximumScore, int highScoreThreshold)
    {
        // Locals with the same names hide the class's innerCircleColorIndex and
        // outerRingColorIndex fields inside this method.
        int randomnessRate;
        bool innerCircleIsOwnColor;
        int innerCircleColorIndex;
        int outerRingColorIndex;
        int numberInitialPairs = initialControlledColorPairs.GetLength(0);
        int numberPairs = controlledColorPairs.GetLength(0);
        int numberLastPairs = lastControlledColorPairs.GetLength(0);

        int[] colors = new int[2];

        randomnessRate = DetermineRandomnessRate(score, maximumScore, highScoreThreshold);
        // A 0–9 roll below the rate gives a two-color ring: rate 3 gives a 30% chance and rate 8
        // gives 80%.
        int innerSameAsOuterCheck = Random.Range(0, 10);
        if (innerSameAsOuterCheck < randomnessRate) { innerCircleIsOwnColor = true; }
        else { innerCircleIsOwnColor = false; } // makes the likelihood of self-coloring higher
        // Rates 3, 4 and 5 take the two-color pair from a fixed table of 4, 8 and 12 pairs; higher
        // rates draw both colors freely.
        if (randomnessRate == 3)
        {
            if (innerCircleIsOwnColor)
            {
                // initialControlledColorPairs is a 2-dimensional array. The second Random.Range statement chooses a row, and 2 columns within that row store the innerCircleColorIndex and outerRingColorIndex
                int rowIndex = Random.Range(0, numberInitialPairs); // Random.Range max value is exclusive
                outerRingColorIndex = initialControlledColorPairs[rowIndex, 0];
                innerCircleColorIndex = initialControlledColorPairs[rowIndex, 1];
            }
            else // empty
            {
                outerRingColorIndex = 0;
                innerCircleColorIndex = OuterRingRandomColorIndex();
            }
        }
        else if (randomnessRate == 4)
        {
            if (innerCircleIsOwnColor)
            {
                int rowIndex = Random.Range(0, numberPairs); // Random.Range max value is exclusive
                outerRingColorIndex = controlledColorPairs[rowIndex, 0];
                innerCircleColorIndex = controlledColorPairs[rowIndex, 1];
            }
            else // empty
            {
                outerRingColorIndex = 0;
                innerCircleColorIndex = OuterRingRandomColorIndex();
            }
        }
        else if (randomnessRate == 5)
        {
            if (innerCircleIsOwnColor)
            {
                int rowIndex = Random.Range(0, numberLastPairs); // Random.Range max value is exclusive
                outerRingColorIndex = lastControlledColorPairs[rowIndex, 0];
                innerCircleColorIndex = lastControlledColorPairs[rowIndex, 1];
            }
            else // empty
            {
                outerRingColorIndex = 0;
                innerCircleColorIndex = OuterRingRandomColorIndex();
            }
        }
        else
        {
            if (innerCircleIsOwnColor)
            {
                // Both indexes are drawn on their own from 1 upward, so outer and inner can come
                // out the same.
                outerRingColorIndex = OuterRingRandomColorIndex();
                innerCircleColorIndex = OuterRingRandomColorIndex();
            }
            else
            {
                outerRingColorIndex = 0;
                innerCircleColorIndex = OuterRingRandomColorIndex();
            }
        }
        // Order of the result: [0] is the outer color and [1] the inner color.
        colors[0] = outerRingColorIndex;
        colors[1] = innerCircleColorIndex;
        return colors;
    }

    /// <summary>
    /// Maps score to a rate. With a best score below 2000: 3 under 200, 4 under 400, 5 under 600, 6
    /// under 1000, else 7. From 2000 up: 5 under 200, else 8. For example, best 1500 and score 450
    /// give 5. The result is also left in innerCircleAppearingRate.
    /// </summary>
    public int DetermineRandomnessRate(int score, int highScore, int highScoreThreshold)
    {
        if (highScore < highScoreThreshold)
        {
            if (score < scoreLevelOne) { innerCircleAppearingRate = 3; }
            else if (score < scoreLevelTwo) { innerCircleAppearingRate = 4; }
            else if (score < scoreLevelThree) { innerCircleAppearingRate = 5; }
            else if (score < scoreLevelFour) { innerCircleAppearingRate = 6; }
            else { innerCircleAppearingRate = 7; }
        }
        else
        {
            if (score < scoreLevelOne) { innerCircleAppearingRate = 5; }
            else { innerCircleAppearingRate = 8; }
        }
        return innerCircleAppearingRate;
    }

    // Method: InstantiateRingObject()
    // Called by: (1) GameManager.LoadNewBoard() and (2) GameManager.LoadSavedGame()
    // Purpose: To create a GameObject from the RingObjectPrefab with a defined position (x, y), inner circle color, and outer ring color.
    public void InstantiateRingObject(int xPos, int yPos, int innerCircleColorIndex, int outerRingColorIndex, RingType ringType)
    {
        // The ring takes the cell's world position, becomes its child, and is set to local z -0.5,
        // which puts it at a different depth from the cell.
        GridManager gridToSet = grids2D[xPos, yPos];
        Vector3 ringPosition = gridToSet.transform.position;
        if (deviceAspectRatio < 1.5) { ringObject = Instantiate(ringPrefabHD, ringPosition, Quaternion.identity); }
        else { ringObject = Instantiate(ringPrefab, ringPosition, Quaternion.identity); }
        ringObject.transform.position = ringPosition;
        ringObject.transform.parent = gridToSet.transform;
        ringObject.transform.localPosition = new Vector3(0f, 0f, -0.5f);
        RingObjectController newRing = ringObject.GetComponent<RingObjectController>();
        //To prevent dropping objects at the same place, turn off the ringCollider and Dragging:
        newRing.ringCollider.enabled = false;
        newRing.drag.enabled = false;
        // Board rings are marked as already dropped and tied to their cell and coordinates so
        // match and neighbor code can find them.
        newRing.isDropped = true;
        newRing.xCoord = xPos;
        newRing.yCoord = yPos;
        newRing.type = ringType;
        newRing.gM = gridToSet;

        // Registered in the same three places Update uses for a dropped ring, so loaded and placed
        // rings can be told apart by nothing but their stones list entry.
        ringsOnBoard2D[xPos, yPos] = newRing; 
        ringsOnBoard.Add(newRing);
        if (ringType == RingType.Stone)
        {
            stonesOnBoard.Add(newRing);
        }
        // The cell's collider is switched off so it no longer takes a drop.
        gridToSet.collider.enabled = false;
        gridToSet.ringWithin = newRing; 
        // Create the list of surrounding neighbors if the ring has just been instantiated (this should only happen in the load new board)
        newRing.CreateNeighborList();
        // Neighbor links are made both ways; ConstructMatchList walks only these links.
        for (int i = 0; i < newRing.neighbors.Count; i++)
        {
            newRing.neighbors[i].AddNeighbor(newRing);
        }
        // Both the displayed color and the stored index are set; matching compares the stored
        // outerRingColor, not the renderer color.
        newRing.outerRingRend.color = colorArray[outerRingColorIndex];
        newRing.outerRingColor = outerRingColorIndex;
        newRing.innerCircleRend.color = colorArray[innerCircleColorIndex];
        newRing.innerCircleColor = innerCircleColorIndex;
        // Shows only the overlay image whose index equals the RingType's integer value; index 0 is
        // left as it is.
        for (int k = 1; k < newRing.ringImage.Length; k++)
        {
            if (k == (int)ringType)
            {
                newRing.ringImage[k].SetActive(true);
            }
            else
            {
                newRing.ringImage[k].SetActive(false);
            }
        }
    }

    // Method: OuterRingRandomColorIndex()
    // Called by: (1) of: GameManager.DetermineRingObjectColors(), (2) GameManager.UpdateNextRings()
    // Purpose: To return a color for the outer ring at random
    public int OuterRingRandomColorIndex()
    {
        // Draws from 1 to colorArray.Length - 1, so index 0 never comes out of this call.
        return Random.Range(1, colorArray.Length); // Random.Range max value is exclusive
    }

    // Method: InnerCircleRandomColorIndex()
    // Purpose: To return a color for the inner circle at random. Resulting color CAN be the same as the outer ring color.
    public int InnerCircleRandomColorIndex()
    {
        // Unlike the outer draw, this one can return index 0.
        return Random.Range(0, colorArray.Length); // Random.Range max value is exclusive
    }

    /// <summary>
    /// Rolls 0–99 once and checks cumulative bands. For example, with a best below 2000, a score
    /// under 600 and stoneBalanceCounter below 2: 0–14 Stone, 15–22 Rainbow, 23–29 Bomb, 30–99
    /// Regular. With the counter at 2 or more, the stone band is 0 wide and 0–7 becomes Rainbow.
    /// </summary>
    public RingType DetermineRingType(int score, int highScore, int highScoreThreshold)
    {
        int rateCount = Random.Range(0, 100);
        if(highScore < highScoreThreshold)
        {
            if(score < scoreLevelThree)
            {
                if(stoneBalanceCounter >= 2)
                {
                    stoneAppearingRate = 0;
                }
                else
                {
                    stoneAppearingRate = 15;
                }
                rainbowAppearingRate = 8;
                bombAppearingRate = 7;
            }
            else
            {
                if (stoneBalanceCounter >= 2)
                {
                    stoneAppearingRate = 0;
                }
                else
                {
                    stoneAppearingRate = 18;
                }
                rainbowAppearingRate = 6;
                bombAppearingRate = 6;
            }
        }
        else
        {
            if(score < scoreLevelFour)
            {
                if (stoneBalanceCounter >= 2)
                {
                    stoneAppearingRate = 0;
                }
                else
                {
                    stoneAppearingRate = 20;
                }
                rainbowAppearingRate = 7;
                bombAppearingRate = 6;
            }
            else
            {
                if (stoneBalanceCounter >= 2)
                {
                    stoneAppearingRate = 0;
                }
                else
                {
                    stoneAppearingRate = 22;
                }
                rainbowAppearingRate = 5;
                bombAppearingRate = 5;
            }
        }
        // Order matters: each band starts where the previous cumulative total ends.
        if (rateCount < stoneAppearingRate)
        {
            return RingType.Stone;
        }
        else if(rateCount < stoneAppearingRate + rainbowAppearingRate)
        {
            return RingType.Rainbow;
        }
        else if(rateCount < stoneAppearingRate + rainbowAppearingRate + bombAppearingRate)
        {
            return RingType.Bomb;
        }
        else
        {
            return RingType.Regular;
        }
    }

    // Method: InstantiateNextRing()
    // Called by: (1) GameManager.Update, (2) GameManager.LoadNewBoard() and GameManager.LoadSavedBoard()
    public void InstantiateNextRing(int indexNo, int innerCircleColorIndex, int outerRingColorIndex, RingType ringType)
    {
        // Rings start at scale zero under their slot and grow in through ShowNextRing over 0.2 s.
        if (deviceAspectRatio < 1.5) { ringObject = Instantiate(ringPrefabHD, Vector3.zero, Quaternion.identity); }
        else { ringObject = Instantiate(ringPrefab, Vector3.zero, Quaternion.identity); }
        ringObject.name = "NextRing_" + indexNo;
        ringObject.transform.parent = nextRingTransform[indexNo];
        ringObject.transform.localPosition = new Vector3(0f, 0f, posDepth);
        ringObject.transform.localScale = Vector3.zero;
        RingObjectController newRing = ringObject.GetComponent<RingObjectController>();
        // Only the slot-1 ring gets its drag turned on here; preview rings stay non-draggable
        // until UpdateNextRings moves them up.
        if (indexNo == 1) { newRing.drag.enabled = true; }
        // Slot 1 is shown at scaleFactor and the previews at half of it: with scaleFactor 0.5,
        // that is 0.5 and 0.25.
        Vector3 size = scaleFactor * 0.5f * Vector3.one;
        if (indexNo == 1) { size = scaleFactor * Vector3.one; }
        newRing.outerRingRend.color = colorArray[outerRingColorIndex];
        newRing.outerRingColor = outerRingColorIndex;
        newRing.innerCircleRend.color = colorArray[innerCircleColorIndex];
        newRing.innerCircleColor = innerCircleColorIndex;
        newRing.type = ringType;
        // Every queued ring updates the stone streak used by DetermineRingType, including rings
        // restored from a save.
        if (ringType == RingType.Stone) { stoneBalanceCounter += 1; }
        else if (stoneBalanceCounter > 0) { stoneBalanceCounter -= 1; }
        for (int i = 1; i < newRing.ringImage.Length; i++)
        {
            if (i == (int)ringType)
            {
                newRing.ringImage[i].SetActive(true);
            }
            else
            {
                newRing.ringImage[i].SetActive(false);
            }
        }
        StartCoroutine(ShowNextRing(ringObject, size, 0.2f));
        // Stored after the coroutine starts; the coroutine holds its own reference, so the order
        // does not change the animation.
        nextRing[indexNo] = ringObject;
    }

    // Method: UpdateNextRings()
    // Called by: (1) GameManager.Update
    // Purpose: To move the upcoming rings into the game placeholders and instantiate a new ring in the Upcoming Ring position
    public void UpdateNextRings()
    {
        // Slot 2 moves to slot 1, gains drag and grows to full size while sliding over 0.1 s; slot
        // 3 slides to slot 2. The new ring is then made for slot 3.
        nextRing[1] = nextRing[2];
        nextRing[1].GetComponent<Drag>().enabled = true;
        nextRing[1].transform.parent = nextRingTransform[1];
        StartCoroutine(ShowNextRing(nextRing[1], scaleFactor * Vector3.one, 0.1f));
        StartCoroutine(MoveNextRing(nextRing[1], nextRingTransform[1].position, 0.1f));
        nextRing[2] = nextRing[3];
        nextRing[2].transform.parent = nextRingTransform[2];
        StartCoroutine(MoveNextRing(nextRing[2], nextRingTransform[2].position, 0.1f));
        // Classic queues only regular rings; Arcade draws the type using its own best score.
        if(GameController.instance.gameMode == GameMode.Classic)
        {
            nextRingType = RingType.Regular;
        }
        else if(GameController.instance.gameMode == GameMode.Arcade)
        {
            nextRingType = DetermineRingType(score, maximumArcadeScore, highScoreThreshold);
        }
        // Each type fixes its own colors: Rainbow and Stone use set indexes, Bomb a random outer
        // color, and Regular goes through the score-based color rules.
        switch (nextRingType)
        {
            case RingType.Regular:
                ringObjectColors = DetermineRingObjectColors(score, maximumScore, highScoreThreshold);
                innerCircleColorIndex = ringObjectColors[0];
                outerRingColorIndex = ringObjectColors[1];
                break;
            case RingType.Rainbow:
                innerCircleColorIndex = 0;
                outerRingColorIndex = 4;
                break;
            case RingType.Stone:
                innerCircleColorIndex = 0;
                outerRingColorIndex = 0;
                break;
            case RingType.Bomb:
                innerCircleColorIndex = 0;
                outerRingColorIndex = OuterRingRandomColorIndex();
                break;
        }
        InstantiateNextRing(3, innerCircleColorIndex, outerRingColorIndex, nextRingType);
    }
    /// <summary>
    /// Linear scale animation driven by Time.deltaTime; the last line sets the exact target, and a
    /// time of 0 or less skips straight to it.
    /// </summary>
    IEnumerator ShowNextRing(GameObject ring, Vector3 newScale, float time)
    {
        float elapsedTime = 0;
        Vector3 startingScale = ring.transform.localScale;
        while (elapsedTime < time)
        {
            ring.transform.localScale = Vector3.Lerp(startingScale, newScale, (elapsedTime / time));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        ring.transform.localScale = newScale;
    }
    /// <summary>
    /// Slides in world space, then sets the local position to the slot centre at posDepth, which
    /// works because the parent was changed before this started.
    /// </summary>
    IEnumerator MoveNextRing(GameObject ring, Vector3 newPosition, float time)
    {
        float elapsedTime = 0;
        Vector3 startingPos = ring.transform.position;
        while (elapsedTime < time)
        {
            ring.transform.position = Vector3.Lerp(startingPos, newPosition, (elapsedTime / time));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        ring.transform.localPosition = new Vector3(0f, 0f, posDepth);
    }

    /// <summary>
    /// Rainbow rings try every color index from 1 upward, each with a fresh list, so one rainbow
    /// can finish runs of several colors at once. Other rings match on their outer color.
    /// </summary>
    public void CheckMatch(RingObjectController r)
    {
        if (r.type == RingType.Rainbow)
        {
            for (int i = 1; i < colorArray.Length; i++)
            {
                rMatchList.Clear();
                ConstructMatchList(i, r, r.xCoord, r.yCoord, ref rMatchList);
                FixMatchList(r, rMatchList);
            }
        }
        else
        {
            rMatchList.Clear();
            ConstructMatchList(r.outerRingColor, r, r.xCoord, r.yCoord, ref rMatchList);
            FixMatchList(r, rMatchList);
        }
    }

    /// <summary>
    /// Recursive walk over neighbor links that only accepts rings of the given color (or Rainbow)
    /// lying in the starting ring's row or column. This gathers the unbroken same-color runs
    /// through that ring in a plus shape; the Contains check stops it from revisiting rings.
    /// </summary>
    public void ConstructMatchList(int color, RingObjectController ringObject, int xCoord, int yCoord, ref List<RingObjectController> matchedList)
    {
        if (ringObject == null) return;
        if (ringObject.outerRingColor != color && ringObject.type != RingType.Rainbow) return;
        if (matchedList.Contains(ringObject)) return;
        if (ringObject.xCoord == xCoord || ringObject.yCoord == yCoord)
        {
            matchedList.Add(ringObject);
            for (int i = 0; i < ringObject.neighbors.Count; i++)
            {
                ConstructMatchList(color, ringObject.neighbors[i], xCoord, yCoord, ref matchedList);
            }
        }
    }
    /// <summary>
    /// Splits the found rings into those in the starting ring's column and those in its row; the
    /// starting ring falls into both. A run counts when a list reaches minMatch, for example the
    /// ring plus two same-colored rings beside it.
    /// </summary>
    public void FixMatchList(RingObjectController ringObject, List<RingObjectController> listToFix)
    {
        rowList.Clear();
        columnList.Clear();
        for (int i = 0; i < listToFix.Count; i++)
        {
            if (listToFix[i].xCoord == ringObject.xCoord)
            {
                columnList.Add(listToFix[i]);
            }
            if (listToFix[i].yCoord == ringObject.yCoord)
            {
                rowList.Add(listToFix[i]);
            }
        }
        if (rowList.Count >= minMatch)
        {
            isMatched = true;
            for (int i = 0; i < rowList.Count; i++)
            {
                rowList[i].isMatched = true;
                for (int j = 0; j < rowList[i].neighbors.Count; j++)
                {
                    // Stones and cracked stones next to any matched ring are flagged too, so they
                    // are counted and handled with the match.
                    if (rowList[i].neighbors[j].type == RingType.Stone || rowList[i].neighbors[j].type == RingType.CrackedStone)
                    {
                        rowList[i].neighbors[j].isMatched = true;
                    }
                }
            }
        }
        if (columnList.Count >= minMatch)
        {
            isMatched = true;
            for (int i = 0; i < columnList.Count; i++)
            {
                columnList[i].isMatched = true;
                for (int j = 0; j < columnList[i].neighbors.Count; j++)
                {
                    if (columnList[i].neighbors[j].type == RingType.Stone || columnList[i].neighbors[j].type == RingType.CrackedStone)
                    {
                        columnList[i].neighbors[j].isMatched = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Repeats match rounds while the rescan at the end of each round finds new runs. Each round
    /// scores the flagged rings at a doubling multiplier and raises OnMatch. Then the last bonus is
    /// added, bomb passes run, the chain result is recorded, and lookingForMatches is released.
    /// </summary>
    IEnumerator ExplodeMatches()
    {
        int bonusCount;
        int bonusAmount = 0;
        while (isMatched == true)
        {
            // Cleared before the rescan so the loop ends unless a new run is found.
            isMatched = false;
            yield return delayBeforeExplodingMatches;
            SoundManager.instance.PlayMatchSound(matchMadeSound);
            int scoreIncrement = CalculateScoreIncrement();
            UpdateScore(scoreIncrement);
            if (OnMatch != null)
            {
                OnMatch();
            }
            bonusCount = bonusList.Length;
            // The bonus shown is for the current round: round 2 shows 25 and round 3 shows 100.
            // Only the last value is added later.
            if (matchRound > 1 && matchRound < bonusCount)
            {
                bonusAmount = bonusList[matchRound];
                bonusScoreText.text = "+ " + bonusAmount.ToString();
                bonusScoreAnimator.Play("BonusPointsBounce");
                SoundManager.instance.PlayBonusSound(bonusSound);
            }
            else if (matchRound > bonusCount)
            {
                bonusAmount = bonusList[bonusCount - 1];
                bonusScoreText.text = "+ " + bonusAmount.ToString();
                bonusScoreAnimator.Play("BonusPointsBounce");
                SoundManager.instance.PlayBonusSound(bonusSound);
            }
            matchRound += 1;
            for (int i = 0; i < ringsOnBoard.Count; i++)
            {
                // Rings already marked for detonation, and all stones, are left out of the rescan.
                if (ringsOnBoard[i].type != RingType.Stone && ringsOnBoard[i].type != RingType.CrackedStone && ringsOnBoard[i].willBeDetonated == false)
                {
                    CheckMatch(ringsOnBoard[i]);
                }
            }
            yield return delayBetweenMatches;
        }
        // matchRound ends at rounds + 1, so this means at least two rounds happened; for example,
        // three rounds end at 4 and add the round-3 bonus of 100 once.
        if (matchRound > 2) 
        { 
            yield return delayBetweenBonusUpdates;
            SoundManager.instance.PlayBonusSound(bonusAddSound);
            bonusScoreAnimator.Play("BonusPointsOut");
            UpdateScore(bonusAmount);
            scoreAnimator.Play("ScoreBounce");
        }
        while (thereIsBomb)
        {
            thereIsBomb = false;
            yield return delayBeforeExplodingBombs;
            if (OnBombExplosion != null)
            {
                OnBombExplosion();
            }
            // Each pass marks every ring flagged isBomb; the loop runs again only if thereIsBomb
            // is set once more during the wait.
            for(int i = 0; i < ringsOnBoard.Count; i++)
            {
                if (ringsOnBoard[i].isBomb)
                {
                    ringsOnBoard[i].willBeDetonated = true;
                }
            }
            yield return delayBetweenBombExplosions;
        }
        // With no match at all, matchRound is still 1 and the chain length is 0.
        chainLength = matchRound - 1;
        if (GameController.instance.gameMode == GameMode.Classic)
        {
            // A new all-time best needs more rounds, or the same rounds with more points since
            // scoreBeforeMatch. It also becomes the session best and saves both records. Otherwise
            // only the session best is compared and saved.
            if (chainLength > allTimeBestMatchCount
                || chainLength == allTimeBestMatchCount && score - scoreBeforeMatch > allTimeBestMatchChainScore)
            {
                allTimeBestMatchCount = chainLength;
                allTimeBestMatchChainScore = score - scoreBeforeMatch;
                bestMatchCount = allTimeBestMatchCount;
                bestMatchChainScore = allTimeBestMatchChainScore;
                bestMatchSetup.matchChainScore = allTimeBestMatchChainScore;
                WriteBestMatchSetup();
                SaveLoadManager.SetPlayerInfo();
                SaveLoadManager.SaveAllTimeBestMatchSetup();
                SaveLoadManager.SaveBestMatchSetup();
            }
            else if (chainLength > bestMatchCount)
            {
                bestMatchCount = chainLength;
                bestMatchChainScore = score - scoreBeforeMatch;
                bestMatchSetup.matchChainScore = bestMatchChainScore;
                WriteBestMatchSetup();
                SaveLoadManager.SaveBestMatchSetup();
            }
            else if (chainLength == bestMatchCount && (score - scoreBeforeMatch) > bestMatchChainScore)
            {
                bestMatchCount = chainLength;
                bestMatchChainScore = score - scoreBeforeMatch;
                bestMatchSetup.matchChainScore = bestMatchChainScore;
                WriteBestMatchSetup();
                SaveLoadManager.SaveBestMatchSetup();
            }
        }
        // Resets per-move state and releases Update to run the end-of-move checks.
        matchRound = 1;
        lookingForMatches = false;
        doEndOfMoveChecks = true;
    }

    /// <summary>
    /// Unlocks every chain step up to chainLength still locked, so a 4-round chain unlocks 2, 3 and
    /// 4 together. It then zeroes chainLength so the same chain is not checked again on later idle
    /// frames.
    /// </summary>
    private void CheckChainLength()
    {
        if (!achievementDoubleChainUnlocked && chainLength >= 2)
        {
            achievementDoubleChainUnlocked = true;
            GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_2");
        }
        if (!achievementTripleChainUnlocked && chainLength >= 3)
        {
            achievementTripleChainUnlocked = true;
            GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_3");
        }
        if (!achievementFourChainUnlocked && chainLength >= 4)
        {
            achievementFourChainUnlocked = true;
            GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_4");
        }
        if (!achievementFiveChainUnlocked && chainLength >= 5)
        {
            achievementFiveChainUnlocked = true;
            GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_5");
        }
        if (!achievementSixChainUnlocked && chainLength >= 6)
        {
            achievementSixChainUnlocked = true;
            GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_6");
        }
        if (!achievementSevenChainUnlocked && chainLength >= 7)
        {
            achievementSevenChainUnlocked = true;
            GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_7");
        }
        if (!achievementEightChainUnlocked && chainLength >= 8)
        {
            achievementEightChainUnlocked = true;
            GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_8");
        }
        if (!achievementNineChainUnlocked && chainLength >= 9)
        {
            achievementNineChainUnlocked = true;
            GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_CHAIN_9");
        }
        chainLength = 0;
    }

    /// <summary>
    /// (5 × count + 5 × (count - 3)²) × 2^(round - 1). For example, 4 rings in round 1 give (20 +
    /// 5) × 1 = 25, and 3 rings in round 2 give (15 + 0) × 2 = 30.
    /// </summary>
    public int CalculateScoreIncrement()
    {
        int matchCount = FindMatchCount();
        return ((matchMultiplier * matchCount) + (bonusMultiplier * (int)Mathf.Pow((matchCount - minMatch), 2))) * (int)Mathf.Pow(roundMultiplier, (matchRound - 1));
    }

    /// <summary>
    /// Counts every flagged ring on the board, including stones flagged next to a match.
    /// </summary>
    public int FindMatchCount()
    {
        int matchCount = 0;
        for (int i = 0; i < ringsOnBoard.Count; i++)
        {
            if (ringsOnBoard[i].isMatched)
            {
                matchCount += 1;
            }
        }
        return matchCount;
    }

    /// <summary>
    /// Every score change also feeds gift progress with the same amount. Score achievements are
    /// checked in Classic mode only, each unlocking once through its flag.
    /// </summary>
    public void UpdateScore(int increment)
    {
        score += increment;
        scoreText.text = score.ToString();
        UpdateGiftPercentage(increment);
        if(GameController.instance.gameMode == GameMode.Classic)
        {
            if (!achievement1KUnlocked && score >= 1000)
            {
                achievement1KUnlocked = true;
                GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_SCORE_1K");
            }
            if (!achievement2500Unlocked && score >= 2500)
            {
                achievement2500Unlocked = true;
                GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_SCORE_2500");
            }
            if (!achievement5KUnlocked && score >= 5000)
            {
                achievement5KUnlocked = true;
                GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_SCORE_5K");
            }
            if (!achievement10KUnlocked && score >= 10000)
            {
                achievement10KUnlocked = true;
                GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_SCORE_10K");
            }
            if (!achievement20KUnlocked && score >= 20000)
            {
                achievement20KUnlocked = true;
                GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_SCORE_20K");
            }
            if (!achievement30KUnlocked && score >= 30000)
            {
                achievement30KUnlocked = true;
                GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_SCORE_30K");
            }
            if (!achievement40KUnlocked && score >= 40000)
            {
                achievement40KUnlocked = true;
                GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_SCORE_40K");
            }
            if (!achievement50KUnlocked && score >= 50000)
            {
                achievement50KUnlocked = true;
                GameServicesManager.instance.UnlockAchievement("ACHIEVEMENT_ID_SCORE_50K");
            }
        }
    }

    /// <summary>
    /// Progress only builds while no gift is pending. For example, at 290 of 300, a gain of 25
    /// reaches 315, prepares the gift, and drops the extra 15 because PrepareGift sets the count to
    /// 0.
    /// </summary>
    public void UpdateGiftPercentage(int increment)
    {
        if (!thereIsGift)
        {
            giftScore += increment;
            if (giftScore < giftTotal)
            {
                circularProgressBar.UpdateProgressBar();
            }
            else
            {
                PrepareGift();
            }
        }
    }

    public void PrepareGift()
    {
        circularProgressBar.CompleteProgress();
        thereIsGift = true;
        giftScore = 0;
        giftBoxController.ActivateGiftBox();
    }

    /// <summary>
    /// Pays the current trash price, saves, refreshes the coin text, then doubles the price for the
    /// next use.
    /// </summary>
    public void UpdateCoinCount()
    {
        totalCoinCount -= trashPrice;
        SaveLoadManager.SetPlayerInfo();
        SaveLoadManager.SaveGame();
        UpdateCoinCountText();
        trashPrice = trashPrice * 2;
        UpdateTrashPriceText();
    }

    public void UpdateCoinCountText()
    {
        coinCountText.text = totalCoinCount.ToString();
    }

    public void UpdateTrashPriceText()
    {
        trashPriceText.text = trashPrice.ToString();
    }

    /// <summary>
    /// Coins are 9% of the score rounded down: a score of 1234 gives 111.06, so 111. With
    /// doubleCoins, twice that is added to the total.
    /// </summary>
    public void CalculateCoins()
    {
        currentCoinCount = (int)Mathf.Floor((score * 0.09f));
        if (doubleCoins)
        {
            totalCoinCount += (2 * currentCoinCount);
        }
        else
        {
            totalCoinCount += currentCoinCount;
        }
    }
    /// <summary>
    /// Adds this game's coins to the total once more (twice as many with doubleCoins), then doubles
    /// currentCoinCount for display. For example, 111 coins without doubleCoins adds 111 more and
    /// shows 222.
    /// </summary>
    public void DoubleCoins()
    {
        if (doubleCoins)
        {
            totalCoinCount += (2 * currentCoinCount);
        }
        else
        {
            totalCoinCount += currentCoinCount;
        }
        currentCoinCount = 2 * currentCoinCount;
        SaveLoadManager.SetPlayerInfo();
        SaveLoadManager.SaveGame();
    }
    /// <summary>
    /// Classic and Arcade keep separate bests, and each new best is posted to that mode's
    /// leaderboard.
    /// </summary>
    public void CalculateMaximumScore()
    {
        if(GameController.instance.gameMode == GameMode.Classic && score > maximumScore)
        {
            maximumScore = score;
            highScoreAchieved = true;
            GameServicesManager.instance.PostScoreToLeaderBoard(score);
        }
        else if (GameController.instance.gameMode == GameMode.Arcade && score > maximumArcadeScore)
        {
            maximumArcadeScore = score;
            highScoreAchieved = true;
            GameServicesManager.instance.PostScoreToArcadeLeaderBoard(score);
        }
    }
    // Method: EndGame()
    // Called by: (1) GameManager.Update
    // Purpose: This method controls what happens after a game has ended (i.e. the board is full after the previous move).
    // It adds the current coin value to the total, updates the maximum score, and then pops-up for double coins (if ad is available)
    // or shows the game over popup.
    public void EndGame()
    {
        // Coins and the best score are worked out before SetPlayerInfo so they are part of the
        // stored player info, and the game-in-progress data is cleared afterwards.
        if (!GameController.instance.firstGame && showAds)
        {
            AdManager.instance.DestroyBanner();
        }
        SoundManager.instance.musicSource.Stop();
        SoundManager.instance.PlayMatchSound(gameOverSound);
        CalculateCoins();
        CalculateMaximumScore();
        SaveLoadManager.SetPlayerInfo();
        SaveLoadManager.ClearGameData();
        if (doubleCoins)
        {
            doubleCoinText.SetActive(false);
            doubleCoinAgainText.SetActive(true);
        }
        // A ready rewarded video leads to the double-coins popup with the music still stopped;
        // otherwise the game-over popup opens and the music restarts.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            transparentLayer.SetActive(true);
            popupDoubleCoins.SetActive(true);
            GameController.instance.gameIsPaused = true;
            MenuController.instance.currentPopup = "DoubleCoins";
        }
        else
        {
            transparentLayer.SetActive(true);
            popupGameOver.SetActive(true);
            GameController.instance.gameIsPaused = true;
            MenuController.instance.currentPopup = "GameOver";
            SoundManager.instance.musicSource.Play();
        }
        // The slot-1 ring loses its drag and all colliders are switched off, so no further moves
        // can start behind the popup.
        nextRing[1].GetComponent<Drag>().enabled = false;
        TurnOffColliders();
    }

    // Method: OnApplicationPause()
    // Called by: unity engine (application pause event)
    // Purpose: This method controls what happens when a user leaves the app - it stops 
    // any active banner ads and immediately saves their game
    void OnApplicationPause(bool pauseState)
    {
        // Set paused based on unity engine value
        paused = pauseState;
        // If the application was paused, 
        if (paused == true)
        {
            // Ads are removed and the game saved each time the app is paused.
            AdManager.instance.RemoveAds();
            SaveLoadManager.SetPlayerInfo();
            SaveLoadManager.SaveGame();
        }
    }

    /// <summary>
    /// Saves on quit only while a game is marked as in progress.
    /// </summary>
    void OnApplicationQuit()
    {
        if (GameController.instance.gameInProgress == true)
        {
            AdManager.instance.RemoveAds();
            SaveLoadManager.SetPlayerInfo();
            SaveLoadManager.SaveGame();
        }
    }

    /// <summary>
    /// The board is restored first, then the queue, the texts and the gift state.
    /// </summary>
    public void LoadSavedGame()
    {
        LoadSavedRings();
        LoadUpcomingRings();
        LoadUIElements();
        LoadGift();
    }

    /// <summary>
    /// Rebuilds each saved ring, turning the stored type code (0 Regular, 1 Rainbow, 2 Stone, 3
    /// CrackedStone, 4 Bomb) into a RingType, with unknown codes treated as Regular. Nothing runs
    /// when no board was saved.
    /// </summary>
    public void LoadSavedRings()
    {
        // Prepare Rings on the Board
        if (savedRing != null)
        {
            int numberRings = savedRing.GetLength(0);
            for (int i = 0; i < numberRings; i++)
            {
                int xPos = savedRing[i, 0];
                int yPos = savedRing[i, 1];
                int innerCircleColorIndex = savedRing[i, 2];
                int outerRingColorIndex = savedRing[i, 3];
                RingType ringType = RingType.Regular;
                switch (savedRing[i, 4])
                {
                    case 0:
                        ringType = RingType.Regular;
                        break;
                    case 1:
                        ringType = RingType.Rainbow;
                        break;
                    case 2:
                        ringType = RingType.Stone;
                        break;
                    case 3:
                        ringType = RingType.CrackedStone;
                        break;
                    case 4:
                        ringType = RingType.Bomb;
                        break;
                    default:
                        ringType = RingType.Regular;
                        break;
                }
                InstantiateRingObject(xPos, yPos, innerCircleColorIndex, outerRingColorIndex, ringType);
            }
            // check for a match and explode all so that matched rings do not show on screen
            for (int i = 0; i < ringsOnBoard.Count; i++)
            {
                if (ringsOnBoard[i].type != RingType.Stone && ringsOnBoard[i].type != RingType.CrackedStone)
                {
                    CheckMatch(ringsOnBoard[i]);
                }
            }
            // Started even when the check found no run; in that case it finishes right away
            // without scoring.
            StartCoroutine(ExplodeMatches());
        }
    }

    /// <summary>
    /// Reads rows 1 to 3 of savedUpcomingRing, so the array needs at least four rows; column 3 uses
    /// the same type codes as the board.
    /// </summary>
    public void LoadUpcomingRings()
    {
        // Prepare Upcoming Ring
        for (int i = 1; i < 4; i++)
        {
            switch (savedUpcomingRing[i, 3])
            {
                case 0:
                    nextRingType = RingType.Regular;
                    break;
                case 1:
                    nextRingType = RingType.Rainbow;
                    break;
                case 2:
                    nextRingType = RingType.Stone;
                    break;
                case 3:
                    nextRingType = RingType.CrackedStone;
                    break;
                case 4:
                    nextRingType = RingType.Bomb;
                    break;
                default:
                    nextRingType = RingType.Regular;
                    break;
            }
            InstantiateNextRing(savedUpcomingRing[i, 0], savedUpcomingRing[i, 1], savedUpcomingRing[i, 2], nextRingType);
        }
    }

    /// <summary>
    /// Refreshes the score, trash price and the current mode's best score from the loaded fields.
    /// </summary>
    public void LoadUIElements()
    {
        scoreText.text = score.ToString();
        trashPriceText.text = trashPrice.ToString();
        if (GameController.instance.gameMode == GameMode.Arcade)
        {
            maximumScoreText.text = maximumArcadeScore.ToString();
        }
        else
        {
            maximumScoreText.text = maximumScore.ToString();
        }
    }

    // Method: LoadGift()
    // Called by: (1) GameManager.LoadSavedGame()
    // Reads the game file and determines if there is a gift waiting for the player (i.e. the player closed the game without
    // opening a gift).  Load that gift if it exists.
    public void LoadGift()
    {
        // If there is not already a gift in the saved game file, update the progress bar.
        if (thereIsGift == false) 
        {
            circularProgressBar.UpdateProgressBar();
        }
        // If there is a gift already from the saved game file, load that gift.
        else if (giftOpened == false)
        {
            giftBoxController.ActivateGiftBox();
        }
        else
        {
            // A gift that was already opened is shown open with its saved index and the progress
            // bar reset.
            circularProgressBar.ResetProgressBar();
            giftBoxController.OpenGiftBox(giftIndex);
        }
    }

    /// <summary>
    /// Turns on the first three listed colliders, then fetches the queue's collider from
    /// upcomingRing's children, keeps it in entry 3 and turns it on if one exists.
    /// </summary>
    public void TurnOnColliders()
    {
        for (int i = 0; i < collidersToTurnoff.Length-1; i++) { collidersToTurnoff[i].enabled = true; }
        CircleCollider2D colliderToTurnOn = upcomingRing.GetComponentInChildren<CircleCollider2D>();
        collidersToTurnoff[3] = colliderToTurnOn;
        if (colliderToTurnOn != null) { colliderToTurnOn.enabled = true; }
    }

    /// <summary>
    /// Mirror of TurnOnColliders: the first three listed colliders, plus the queue collider found
    /// under upcomingRing when present.
    /// </summary>
    public void TurnOffColliders()
    {
        for (int i = 0; i < collidersToTurnoff.Length - 1; i++) { collidersToTurnoff[i].enabled = false; }
        CircleCollider2D colliderToTurnOff = upcomingRing.GetComponentInChildren<CircleCollider2D>();
        collidersToTurnoff[3] = colliderToTurnOff;
        if (colliderToTurnOff != null) { colliderToTurnOff.enabled = false; }
    }

    // Method: SetupTutorialColliders()
    // Called by when changing tutorial states (via TutorialHandController)
    // Purpose: This method turns on and off colliders based on which tutorial state is being activated.
    public void SetupTutorialColliders(int tutorialNumber)
    {
        // Leaves only the target cell for this tutorial step accepting drops; tutorialNumber
        // indexes a row of targetCoordinates.
        int targetX = targetCoordinates[tutorialNumber, 0];
        int targetY = targetCoordinates[tutorialNumber, 1];
        for (int y = 0; y < gridHeigth; y++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
                if (x == targetX && y == targetY)
                {
                    grids2D[x, y].collider.enabled = true;
                }
                else
                {
                    grids2D[x, y].collider.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Hands the board back after the tutorial: empty cells take drops again, occupied ones stay
    /// closed, the listed colliders come back and the game is unpaused.
    /// </summary>
    public void ExitTutorial()
    {
        for(int i = 0; i < gridHeigth; i++)
        {
            for(int j = 0; j < gridWidth; j++)
            {
                if(grids2D[j, i].ringWithin == null)
                {
                    grids2D[j, i].collider.enabled = true;
                }
                else
                {
                    grids2D[j, i].collider.enabled = false;
                }
            }
        }
        for (int i = 0; i < collidersToTurnoff.Length - 1; i++) { collidersToTurnoff[i].enabled = true; }
        GameController.instance.gameIsPaused = false;
    }

    /// <summary>
    /// Adds 5000 coins and refreshes both the in-game and the home counters before storing the
    /// player info.
    /// </summary>
    public void LoadSmallCoinPack()
    {
        totalCoinCount += 5000;
        UpdateCoinCountText();
        homeDisplay.UpdateCoinCountText();
        SaveLoadManager.SetPlayerInfo();
    }

    /// <summary>
    /// Same as the small pack, but adds 35000 coins.
    /// </summary>
    public void LoadLargeCoinPack()
    {
        totalCoinCount += 35000;
        UpdateCoinCountText();
        homeDisplay.UpdateCoinCountText();
        SaveLoadManager.SetPlayerInfo();
    }

    /// <summary>
    /// Records the state before a Classic move: score, coins, gift state (gift score recorded as 0
    /// while a gift is pending), trash price, the board without ring types, and queue slots 1 to 3.
    /// For a paint move, the ring and its new color are kept; otherwise the dropped ring.
    /// </summary>
    public void WriteTempMatchSetup()
    {
        tempMatchScore = score;
        tempMatchCoinCount = totalCoinCount;
        tempMatchMaximumScore = maximumScore;
        tempMatchThereIsGift = thereIsGift;
        tempMatchGiftOpened = giftOpened;
        if (tempMatchThereIsGift)
        {
            tempMatchGiftIndex = giftIndex;
            tempMatchGiftScore = 0;
        }
        else
        {
            tempMatchGiftScore = giftScore;
        }
        tempMatchTrashPrice = trashPrice;
        tempMatchSavedRing = new int[ringsOnBoard.Count, 4];
        for (int i = 0; i < ringsOnBoard.Count; i++)
        {
            tempMatchSavedRing[i, 0] = ringsOnBoard[i].xCoord;
            tempMatchSavedRing[i, 1] = ringsOnBoard[i].yCoord;
            tempMatchSavedRing[i, 2] = ringsOnBoard[i].innerCircleColor;
            tempMatchSavedRing[i, 3] = ringsOnBoard[i].outerRingColor;
        }
        tempMatchSavedUpcomingRing = new int[4, 3];
        for (int i = 1; i < 4; i++)
        {
            RingObjectController rOC = nextRing[i].GetComponent<RingObjectController>();
            tempMatchSavedUpcomingRing[i, 0] = i;
            tempMatchSavedUpcomingRing[i, 1] = rOC.innerCircleColor;
            tempMatchSavedUpcomingRing[i, 2] = rOC.outerRingColor;
        }
        if(tempMatchBrushWillBeUsed)
        {
            tempMatchDroppedRing[0] = paintedRingObject.xCoord;
            tempMatchDroppedRing[1] = paintedRingObject.yCoord;
            tempMatchDroppedRing[2] = paintedRingObject.innerCircleColor;
            tempMatchDroppedRing[3] = tempMatchColorToPaint;
        }
        else
        {
            tempMatchDroppedRing[0] = droppedRingObject.xCoord;
            tempMatchDroppedRing[1] = droppedRingObject.yCoord;
            tempMatchDroppedRing[2] = droppedRingObject.innerCircleColor;
            tempMatchDroppedRing[3] = droppedRingObject.outerRingColor;
        }
    }

    /// <summary>
    /// Copies the latest snapshot into bestMatchSetup element by element into new arrays, so later
    /// snapshots cannot change the stored best.
    /// </summary>
    void WriteBestMatchSetup()
    {
        bestMatchSetup.matchScore = tempMatchScore;
        bestMatchSetup.matchThereIsGift = tempMatchThereIsGift;
        bestMatchSetup.matchGiftOpened = tempMatchGiftOpened;
        bestMatchSetup.matchGiftIndex = tempMatchGiftIndex;
        bestMatchSetup.matchGiftScore = tempMatchGiftScore;
        bestMatchSetup.matchTrashPrice = tempMatchTrashPrice;
        bestMatchSetup.matchBrushWillBeUsed = tempMatchBrushWillBeUsed;
        bestMatchSetup.matchChainLength = bestMatchCount;
        bestMatchSetup.matchSavedRing = new int[tempMatchSavedRing.GetLength(0), 4];
        for(int i = 0; i < tempMatchSavedRing.GetLength(0); i++)
        {
            bestMatchSetup.matchSavedRing[i, 0] = tempMatchSavedRing[i, 0];
            bestMatchSetup.matchSavedRing[i, 1] = tempMatchSavedRing[i, 1];
            bestMatchSetup.matchSavedRing[i, 2] = tempMatchSavedRing[i, 2];
            bestMatchSetup.matchSavedRing[i, 3] = tempMatchSavedRing[i, 3];
        }
        bestMatchSetup.matchSavedUpcomingRing = new int[4, 3];
        for (int i = 1; i < 4; i++)
        {
            bestMatchSetup.matchSavedUpcomingRing[i, 0] = i;
            bestMatchSetup.matchSavedUpcomingRing[i, 1] = tempMatchSavedUpcomingRing[i, 1];
            bestMatchSetup.matchSavedUpcomingRing[i, 2] = tempMatchSavedUpcomingRing[i, 2];
        }
        for (int i = 0; i < 4; i++)
        {
            bestMatchSetup.matchDroppedRing[i] = tempMatchDroppedRing[i];
        }
    }

    /// <summary>
    /// Tutorial target cells as {x, y} rows, indexed by the step number passed to
    /// SetupTutorialColliders.
    /// </summary>
    public int[,] targetCoordinates = new int[,]{ { 2, 1 }, { 0, 4} };

    /// <summary>
    /// Parameterless callback type used by both OnMatch and OnBombExplosion.
    /// </summary>
    public delegate void MatchAction();
}
