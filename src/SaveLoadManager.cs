using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Each kind of save has its own file under Application.persistentDataPath, so clearing one leaves
/// the others alone. Each reader deletes a file that throws while being deserialized, so a bad save
/// costs only that file.
/// </summary>
public static class SaveLoadManager
{
    /// <summary>
    /// These paths are built once, when the class is first used.
    /// </summary>
    public static string playerInfoFile = Path.Combine(Application.persistentDataPath, "playerInfo.sav"); //returns the path to Android/data/com.studio -name-/files/ and sets a save file name.

    public static string gameSaveFile = Path.Combine(Application.persistentDataPath, "game.sav"); //returns the path to Android/data/com.studio -name-/files/ and sets a save file name.

    public static string arcadeGameSaveFile = Path.Combine(Application.persistentDataPath, "ArcadeGame.sav"); //returns the path to Android/data/com.studio -name-/files/ and sets a save file name.

    public static string bestMatchFile = Path.Combine(Application.persistentDataPath, "bestMatch.sav"); //returns the path to Android/data/com.studio -name-/files/ and sets a save file name.

    public static string allTimeBestMatchFile = Path.Combine(Application.persistentDataPath, "allTimeBestMatch.sav"); //returns the path to Android/data/com.studio -name-/files/ and sets a save file name.

    /// <summary>
    /// Writes a snapshot of the live player state. The PlayerInfo constructor copies it from
    /// GameManager and GameController, so both instances must exist.
    /// </summary>
    public static void SetPlayerInfo()
    {
        FileStream stream = null;

        //try to open a file stream with the player info file path
        try
        {
            // FileMode.Create empties an existing file at once, so if Serialize then fails, no
            // copy of the previous player info remains.
            stream = new FileStream(playerInfoFile, FileMode.Create);
        }
        catch (System.Exception e)
        {
            Debug.Log("Failed to create player info file stream. Reason: " + e.Message);
        }

        //if the stream was opened successfully (if a player info file was found)
        if (stream != null)
        {
            //create a binary formatter
            BinaryFormatter formatter = new BinaryFormatter();

            //create an instance of PlayerInfo
            PlayerInfo playerInfo = new PlayerInfo();

            //try to serialize the player info data into the file
            try
            {
                formatter.Serialize(stream, playerInfo);
            }
            catch (System.Exception)
            {
                // A failed write is dropped without a log; finally still closes the stream.
                return;
            }
            finally
            {
                stream.Close(); //player info set, stream is closed always.
            }
        }
    }

    /// <summary>
    /// Loads player info into the managers. A missing, unreadable or wrong-typed file all end in
    /// the first-launch defaults of the else branch below.
    /// </summary>
    public static void GetPlayerInfo()
    {
        PlayerInfo playerInfo = null;
        FileStream stream = null;

        //if player info path is found, try to open a file stream
        if (File.Exists(playerInfoFile))
        {
            try
            {
                stream = new FileStream(playerInfoFile, FileMode.Open);
            }
            catch (System.Exception e)
            {
                Debug.Log("Failed to open player info file stream. Reason: " + e.Message);
            }

            //if the stream was opened successfully (if a player info file was found)
            if (stream != null)
            {
                //create a binary formatter
                BinaryFormatter formatter = new BinaryFormatter();

                //try to deserialize the player info file into temporary playerInfo variable
                try
                {
                    // A file holding another type gives null through "as" and falls to the
                    // defaults, but it is not deleted.
                    playerInfo = formatter.Deserialize(stream) as PlayerInfo;
                }
                catch (System.Exception)
                {
                    // Closed before deleting so the file has no open handle; the second Close in
                    // finally then does nothing.
                    stream.Close();
                    ClearPlayerData(); //if any player info is saved but there is a problem with it, delete it completely.
                }
                finally
                {
                    stream.Close(); //player info retrieved, stream is closed always.
                }
            }
        }

        //playerInfo variable has been assigned as null if no save file found.
        //If a save file has been found, the assigned values will be loaded in.

        //if player info has been read 
        if (playerInfo != null)
        {
            //read the coin count
            GameManager.instance.totalCoinCount = playerInfo.totalCoinCount;

            //read the max score
            GameManager.instance.maximumScore = playerInfo.maximumScore;

            //read maximum arcade score
            GameManager.instance.maximumArcadeScore = playerInfo.maximumArcadeScore;

            GameManager.instance.allTimeBestMatchCount = playerInfo.allTimeBestMatchCount;

            GameManager.instance.allTimeBestMatchChainScore = playerInfo.allTimeBestMatchChainScore;

            //read the tutorial complete var.
            GameController.instance.tutorialCompleted = playerInfo.tutorialCompleted;

            //read the arcade tutorial complete var.
            GameController.instance.tutorialArcadeCompleted = playerInfo.tutorialArcadeCompleted;

            //read the first game var.
            GameController.instance.firstGame = playerInfo.firstGame;

            GameManager.instance.showAds = playerInfo.showAds;

            GameManager.instance.doubleCoins = playerInfo.doubleCoins;

            GameManager.instance.giftBoxController.firstGift = playerInfo.firstGift;

            GameManager.instance.giftBoxController.secondGift = playerInfo.secondGift;

            GameManager.instance.giftBoxController.giftUnlockIsFree = playerInfo.giftUnlockIsFree;

            GameManager.instance.trashController.trashTutorialIsOn = playerInfo.trashTutorialIsOn;

            //best match fix
            if (playerInfo.allTimeBestMatchCount < 2)
            {
                GameManager.instance.allTimeBestMatchCount = 2;
            }

            //first game - tutorial completed fix
            if (!playerInfo.firstGame && !playerInfo.tutorialCompleted)
            {
                GameController.instance.firstGame = true;
            }
        }
        //if player info has not been read (no saved game before, it is first launch)
        else
        {
            //set the total coin count to 500 for the first session
            GameManager.instance.totalCoinCount = 500;

            //set the max score var. to 0 for the first session
            GameManager.instance.maximumScore = 0;

            //set max arcade score to zero for first session
            GameManager.instance.maximumArcadeScore = 0;

            // Same floor of 2 as above. Nothing in this branch is written to disk; the player file
            // is first created by the next SetPlayerInfo.
            GameManager.instance.allTimeBestMatchCount = 2;

            GameManager.instance.allTimeBestMatchChainScore = 0;

            //set tutorial completed value to false for the first session
            GameController.instance.tutorialCompleted = false; 

            //set arcade tutorial completed value to false for the first session
            GameController.instance.tutorialArcadeCompleted = false;

            //set first game value to true for the first session
            GameController.instance.firstGame = true;

            //set show ads to true for the first session
            GameManager.instance.showAds = true;

            //set double coins to false for the first session
            GameManager.instance.doubleCoins = false;

            GameManager.instance.giftBoxController.firstGift = true;

            GameManager.instance.giftBoxController.secondGift = false;

            GameManager.instance.giftBoxController.giftUnlockIsFree = true;

            GameManager.instance.trashController.trashTutorialIsOn = true;
        }
    }

    /// <summary>
    /// Saves only a running, unfinished game whose board has been built (grids2D[0, 0] set);
    /// otherwise the existing save file is left untouched.
    /// </summary>
    public static void SaveGame()
    {
        if(GameController.instance.gameInProgress && !GameManager.instance.gameEnded)
        {
            if (GameManager.instance.grids2D[0, 0] != null)
            {
                FileStream stream = null;

                //try to open a file stream with the game save file path
                try
                {
                    // Arcade has its own file; every other mode shares gameSaveFile.
                    if (GameController.instance.gameMode == GameMode.Arcade)
                    {
                        stream = new FileStream(arcadeGameSaveFile, FileMode.Create);
                    }
                    else
                    {
                        stream = new FileStream(gameSaveFile, FileMode.Create);
                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log("Failed to create save file stream. Reason: " + e.Message);
                }

                //if the stream was opened successfully (if a save file was found)
                if (stream != null)
                {
                    //create a binary formatter
                    BinaryFormatter formatter = new BinaryFormatter();

                    //create an instance of GameData
                    GameData gameData = new GameData();

                    //try to serialize the game data into the file
                    try
                    {
                        formatter.Serialize(stream, gameData);
                    }
                    catch (System.Exception)
                    {
                        // As in SetPlayerInfo, a failed write is silent and leaves the file
                        // emptied by FileMode.Create.
                        return;
                    }
                    finally
                    {
                        stream.Close(); // game saved, stream is closed always.
                    }
                }
            }
        }
    }
    //used the four private methods below for the mere reason of not using too much text
    private static void GetGameData(out GameData data, out bool thereIsSavedGame, string filePath)
    {
        // Reports a save as present only when it deserializes and passes the checks below; a file
        // that throws while being read, or that fails those checks, is deleted.
        data = null;
        thereIsSavedGame = false;
        bool fileExists = false;

        FileStream stream = null;

        //attempt to access the file
        try
        {
            // File.Exists returns false rather than throwing for a bad path or missing permission,
            // so this catch is only a guard.
            fileExists = File.Exists(filePath);
        }
        catch (System.Exception e)
        {
            Debug.Log("Failed to access file. Reason: " + e.Message);
        }

        //if the file was found
        if (fileExists)
        {
            //try to open a file stream
            try
            {
                stream = new FileStream(filePath, FileMode.Open);
            }
            catch (System.Exception e)
            {
                Debug.Log("Failed to open file stream. Reason: " + e.Message);
            }

            //if the stream was opened successfully (if a save file was found)
            if (stream != null)
            {
                //create a binary formatter
                BinaryFormatter formatter = new BinaryFormatter();

                //try to deserialize the file into temporary game data variable
                try
                {
                    data = formatter.Deserialize(stream) as GameData;
                }
                catch (System.Exception)
                {
                    stream.Close();
                    // ClearGameData picks the file from the current gameMode, not from filePath;
                    // the two agree because LoadSavedGame chooses filePath the same way.
                    ClearGameData(); //if any game data is saved but there is a problem with it, delete it completely.
                }
                finally
                {
                    stream.Close(); //game save read, stream is closed always.
                }
            }
        }

        //data variable has been assigned as null if no save file found.
        //If a save file has been found, a thoery test should be done to determine
        //its possible to load in without an error.

        //if a save file has been found
        if (data != null)
        {
            //testing whether its loadable
            //if score is zero or if trash price is zero or no ring data saved, the saved data is not in a loadable format.
            if (data.savedUpcomingRing == null || data.score == 0 || data.trashPrice == 0)
            {
                // A game with score 0 or trashPrice 0 is never resumed: its file is deleted here,
                // as is one without upcoming-ring data.
                ClearGameData();

                data = null;
                //thereIsSavedGame stays false.
            }
            else
            {
                thereIsSavedGame = true;
            }
        }
    }

    /// <summary>
    /// Returns true only when a save passed GetGameData and its upcoming-ring table has 4 rows.
    /// Values are copied into GameManager as they are read, so those already assigned stay changed
    /// even when the later check fails and false is returned.
    /// </summary>
    public static bool LoadSavedGame()
    {
        //returns a savedGame or not regardless of corrupted or not
        GameData data;
        bool thereIsSavedGame;

        if (GameController.instance.gameMode == GameMode.Arcade)
        {
            GetGameData(out data, out thereIsSavedGame, arcadeGameSaveFile);
        }
        else
        {
            GetGameData(out data, out thereIsSavedGame, gameSaveFile);
        }
        

        //if game data has been deserialized, assign the values from the file to the current game. 
        if (thereIsSavedGame)
        {
            GameManager.instance.score = data.score;

            GameManager.instance.thereIsGift = data.thereIsGift;

            GameManager.instance.giftOpened = data.giftOpened;

            GameManager.instance.giftTotal = data.giftTotal;

            GameManager.instance.unlockGiftPrice = data.unlockGiftPrice;

            // Only one of giftIndex or giftScore is loaded; the other keeps whatever GameManager
            // already held.
            if (data.thereIsGift)
            {
                GameManager.instance.giftIndex = data.giftIndex;
            }
            else
            {
                GameManager.instance.giftScore = data.giftScore;
            }

            GameManager.instance.trashPrice = data.trashPrice;

            if (data.numberOfRingsOnBoard > 0 && data.savedRing != null)
            {
                // Rows are copied only if the stored row count matches numberOfRingsOnBoard;
                // otherwise this array stays zero-filled at that size.
                GameManager.instance.savedRing = new int[data.numberOfRingsOnBoard, 5];

                if (data.savedRing.GetLength(0) == data.numberOfRingsOnBoard)
                {
                    for (int i = 0; i < data.numberOfRingsOnBoard; i++)
                    {
                        GameManager.instance.savedRing[i, 0] = data.savedRing[i, 0];
                        GameManager.instance.savedRing[i, 1] = data.savedRing[i, 1];
                        GameManager.instance.savedRing[i, 2] = data.savedRing[i, 2];
                        GameManager.instance.savedRing[i, 3] = data.savedRing[i, 3];

                        // A 4-column table lacks the type column, so type 0 is filled in; only a
                        // 5-column table supplies the stored type.
                        if (data.savedRing.GetLength(1) == 4)
                        {
                            GameManager.instance.savedRing[i, 4] = 0; //sets it to normal ring.
                        }
                        else if (data.savedRing.GetLength(1) == 5)
                        {
                            GameManager.instance.savedRing[i, 4] = data.savedRing[i, 4];
                        }
                        
                    }
                }
            }
            else
            {
                GameManager.instance.savedRing = null;
            }

            if (data.savedUpcomingRing.GetLength(0) == 4)
            {
                GameManager.instance.savedUpcomingRing = new int[4, 4];
                // GameData never fills row 0, so copying starts at 1.
                for (int i = 1; i < 4; i++)
                {
                    GameManager.instance.savedUpcomingRing[i, 0] = data.savedUpcomingRing[i, 0];
                    GameManager.instance.savedUpcomingRing[i, 1] = data.savedUpcomingRing[i, 1];
                    GameManager.instance.savedUpcomingRing[i, 2] = data.savedUpcomingRing[i, 2];

                    // Same rule as for the board rings: a 3-column table gets type 0.
                    if (data.savedUpcomingRing.GetLength(1) == 3)
                    {
                        GameManager.instance.savedUpcomingRing[i, 3] = 0;
                    }
                    else if (data.savedUpcomingRing.GetLength(1) == 4)
                    {
                        GameManager.instance.savedUpcomingRing[i, 3] = data.savedUpcomingRing[i, 3];
                    }
                }
            }
            else
            {
                // A table without 4 rows cannot be used, so the save is deleted and reported as
                // absent.
                GameManager.instance.savedUpcomingRing = null;
                thereIsSavedGame = false;
                ClearGameData();
            }
        }

        return thereIsSavedGame;
    }

    /// <summary>
    /// Snapshot of a game in progress, taken from GameManager in the constructor. BinaryFormatter
    /// does not run the constructor when reading, so loaded values come only from the file.
    /// Renaming or adding a field can make older saves fail to read, and those saves are then
    /// deleted.
    /// </summary>
    [System.Serializable]
    public class GameData
    {
        //desired variables to save - preference

        public int score;

        public bool thereIsGift;

        public bool giftOpened;

        public int giftIndex;

        public int giftScore;

        public int giftTotal;

        public int unlockGiftPrice;

        public int trashPrice;

        public int numberOfRingsOnBoard; //to be used as an array index

        public int[,] savedRing; // {xCoord, yCoord, innerCircleColor, outerRingColor, type}

        public int[,] savedUpcomingRing; // {Index(1-2-3), innerCircleColor, outerRingColor, type}

        public GameData()
        {
            score = GameManager.instance.score;

            thereIsGift = GameManager.instance.thereIsGift;

            giftOpened = GameManager.instance.giftOpened;

            giftTotal = GameManager.instance.giftTotal;

            unlockGiftPrice = GameManager.instance.unlockGiftPrice;

            // With a gift, giftScore is stored as 0 and giftIndex is kept; without one, giftIndex
            // stays 0. The loader reads only the field that matches thereIsGift.
            if (thereIsGift)
            {
                giftIndex = GameManager.instance.giftIndex;

                giftScore = 0;
            }
            else
            {
                giftScore = GameManager.instance.giftScore;
            }

            trashPrice = GameManager.instance.trashPrice;

            // The count is stored so the loader can size its array and cross-check the row count.
            numberOfRingsOnBoard = GameManager.instance.ringsOnBoard.Count; //number of rings on board needs saving because list -> array conversion will be used.

            // With no rings on board, savedRing stays null, and the loader then sets
            // GameManager.savedRing to null.
            if (numberOfRingsOnBoard != 0)
            {
                savedRing = new int[numberOfRingsOnBoard, 5];

                for (int i = 0; i < numberOfRingsOnBoard; i++)
                {
                    savedRing[i, 0] = GameManager.instance.ringsOnBoard[i].xCoord;

                    savedRing[i, 1] = GameManager.instance.ringsOnBoard[i].yCoord;

                    savedRing[i, 2] = GameManager.instance.ringsOnBoard[i].innerCircleColor;

                    savedRing[i, 3] = GameManager.instance.ringsOnBoard[i].outerRingColor;

                    savedRing[i, 4] = (int)GameManager.instance.ringsOnBoard[i].type;
                }
            }

            // Rows 1 to 3 hold the next rings. Row 0, and any row whose nextRing slot is empty,
            // stays zero. nextRing needs at least 4 entries.
            savedUpcomingRing = new int[4, 4];
            for (int i = 1; i < 4; i++)
            {
                if (GameManager.instance.nextRing[i] != null)
                {
                    RingObjectController currentRing = GameManager.instance.nextRing[i].GetComponent<RingObjectController>(); //get the ring controller to access descr vars.

                    savedUpcomingRing[i, 0] = i; //sets the ring index value - may seem useless, but for future-proofing
                    savedUpcomingRing[i, 1] = currentRing.innerCircleColor;
                    savedUpcomingRing[i, 2] = currentRing.outerRingColor;
                    savedUpcomingRing[i, 3] = (int)currentRing.type;
                }
            }
        }
    }

    //SaveLoad Part for Player Info File--------------------------------------------------------------------

    [System.Serializable]
    public class PlayerInfo
    {
        /// <summary>
        /// These initial values are replaced in the constructor, and BinaryFormatter does not run
        /// initializers when reading. The first-launch defaults that take effect are therefore the
        /// ones in GetPlayerInfo.
        /// </summary>
        public int totalCoinCount = 500;

        public int maximumScore; 

        public int maximumArcadeScore;

        public int allTimeBestMatchCount = 2;

        public int allTimeBestMatchChainScore;

        public bool tutorialCompleted;

        public bool tutorialArcadeCompleted;

        public bool firstGame = true;

        public bool showAds = true;

        public bool doubleCoins;

        public bool firstGift = true;

        public bool secondGift;

        public bool giftUnlockIsFree = true;

        public bool trashTutorialIsOn = true;

        /// <summary>
        /// Copies every field from the live managers, so GameManager.instance, its
        /// giftBoxController and trashController, and GameController.instance must all exist.
        /// </summary>
        public PlayerInfo()
        {
            totalCoinCount = GameManager.instance.totalCoinCount;

            maximumScore = GameManager.instance.maximumScore;

            maximumArcadeScore = GameManager.instance.maximumArcadeScore;

            allTimeBestMatchCount = GameManager.instance.allTimeBestMatchCount;

            allTimeBestMatchChainScore = GameManager.instance.allTimeBestMatchChainScore;

            tutorialCompleted = GameController.instance.tutorialCompleted;

            tutorialArcadeCompleted = GameController.instance.tutorialArcadeCompleted;

            firstGame = GameController.instance.firstGame;

            showAds = GameManager.instance.showAds;

            doubleCoins = GameManager.instance.doubleCoins;

            firstGift = GameManager.instance.giftBoxController.firstGift;

            secondGift = GameManager.instance.giftBoxController.secondGift;

            giftUnlockIsFree = GameManager.instance.giftBoxController.giftUnlockIsFree;

            trashTutorialIsOn = GameManager.instance.trashController.trashTutorialIsOn;
        }
    }

    //Match Mode Save/Load-------------------------------------------------------------------------------------------------------

    public static void SaveBestMatchSetup()
    {
        SaveMatchSetup(bestMatchFile);
    }

    public static void SaveAllTimeBestMatchSetup()
    {
        SaveMatchSetup(allTimeBestMatchFile);
    }

    public static bool LoadBestMatchSetup()
    {
        return LoadMatchSetup(bestMatchFile); //returns the value to the matchPanel
    }

    public static bool LoadAllTimeBestMatchSetup()
    {
        return LoadMatchSetup(allTimeBestMatchFile); //returns the value to the matchPanel
    }

    /// <summary>
    /// Both best-match files store the same GameManager.bestMatchSetup object; only the file name
    /// differs.
    /// </summary>
    private static void SaveMatchSetup(string filePath)
    {
        FileStream stream = null;

        //try to open a file stream with the GIVEN FILE PATH (best match or all time best match)
        try
        {
            // As elsewhere, FileMode.Create empties the old file before Serialize runs.
            stream = new FileStream(filePath, FileMode.Create);
        }
        catch (System.Exception e)
        {
            Debug.Log("Failed to create file stream. Reason: " + e.Message);
        }

        //if the stream was opened successfully (if a save file was found)
        if (stream != null)
        {
            //create a binary formatter
            BinaryFormatter formatter = new BinaryFormatter();

            //get mach setup from game manager
            MatchSetup match = GameManager.instance.bestMatchSetup;

            //try to serialize the match data into the file
            try
            {
                formatter.Serialize(stream, match);
            }
            catch (System.Exception)
            {
                return;
            }
            finally
            {
                stream.Close(); // match saved, stream is closed always.
            }
        }
    }

    /// <summary>
    /// Follows the same read, delete and check steps as GetGameData, but a failure deletes the
    /// given file itself.
    /// </summary>
    private static void GetMatchData(out MatchSetup data, out bool thereIsSavedMatch, string filePath)
    {
        data = null;
        thereIsSavedMatch = false;
        bool fileExists = false;

        FileStream stream = null;

        //attempt to access the file
        try
        {
            fileExists = File.Exists(filePath);
        }
        catch (System.Exception e)
        {
            Debug.Log("Failed to access file. Reason: " + e.Message);
        }

        //if the file was found
        if (fileExists)
        {
            //try to open a file stream
            try
            {
                stream = new FileStream(filePath, FileMode.Open);
            }
            catch (System.Exception e)
            {
                Debug.Log("Failed to open file stream. Reason: " + e.Message);
            }

            //if the stream was opened successfully (if a save file was found)
            if (stream != null)
            {
                //create a binary formatter
                BinaryFormatter formatter = new BinaryFormatter();

                //try to deserialize the file into temporary match data variable
                try
                {
                    data = formatter.Deserialize(stream) as MatchSetup;
                }
                catch (System.Exception)
                {
                    stream.Close();
                    ClearData(filePath); //if any match data is saved but there is a problem with it, delete it completely.
                }
                finally
                {
                    stream.Close(); //match save read, stream is closed always.
                }
            }
        }

        //data variable has been assigned as null if no save file found.
        //If a save file has been found, a thoery test should be done to determine
        //its possible to load in without an error.

        //if a save file has been found
        if (data != null)
        {
            //testing whether its loadable
            //if any ring data is missing, if chain length is zero or if no dropped ring is saved (match not over), the data is not loadable
            if (data.matchSavedUpcomingRing == null || data.matchSavedRing == null || data.matchDroppedRing == null || data.matchChainLength == 0 || data.matchDroppedRing[3] == 0)
            {
                // A match with chain length 0, or with matchDroppedRing[3] of 0, counts as
                // unfinished, and its file is deleted. matchDroppedRing must have at least 4
                // elements.
                ClearData(filePath);

                data = null;
                //thereIsSavedMatch stays false.
            }
            else
            {
                thereIsSavedMatch = true;
            }
        }
    }

    /// <summary>
    /// Returns true only when the match passed GetMatchData and its upcoming-ring table has 4 rows.
    /// Fields assigned before a failing check stay changed.
    /// </summary>
    private static bool LoadMatchSetup(string filePath)
    {
        //returns matchActived or not regardless of corrupted or not
        MatchSetup data;
        bool thereIsSavedMatch;
        GetMatchData(out data, out thereIsSavedMatch, filePath);

        //if match data has been deserialized, assign the values from the file to the current match. 
        if (thereIsSavedMatch)
        {
            BestmatchPlayer.instance.score = data.matchScore;

            BestmatchPlayer.instance.thereIsGift = data.matchThereIsGift;

            BestmatchPlayer.instance.giftOpened = data.matchGiftOpened;

            BestmatchPlayer.instance.brushWillBeUsed = data.matchBrushWillBeUsed;

            BestmatchPlayer.instance.matchChainLength = data.matchChainLength;

            BestmatchPlayer.instance.matchChainScore = data.matchChainScore;

            //set gift index or gift score
            if (data.matchThereIsGift)
            {
                BestmatchPlayer.instance.giftIndex = data.matchGiftIndex;
            }
            else
            {
                BestmatchPlayer.instance.giftScore = data.matchGiftScore;
            }

            BestmatchPlayer.instance.trashPrice = data.matchTrashPrice;

            // Match rings keep 4 columns with no type column, unlike the game save.
            BestmatchPlayer.instance.savedRing = new int[data.matchSavedRing.GetLength(0), 4];

            for (int i = 0; i < data.matchSavedRing.GetLength(0); i++)
            {
                BestmatchPlayer.instance.savedRing[i, 0] = data.matchSavedRing[i, 0];

                BestmatchPlayer.instance.savedRing[i, 1] = data.matchSavedRing[i, 1];

                BestmatchPlayer.instance.savedRing[i, 2] = data.matchSavedRing[i, 2];

                BestmatchPlayer.instance.savedRing[i, 3] = data.matchSavedRing[i, 3];
            }

            // A table without 4 rows makes this return false, but unlike LoadSavedGame the file is
            // kept.
            if (data.matchSavedUpcomingRing.GetLength(0) == 4)
            {
                BestmatchPlayer.instance.savedUpcomingRing = new int[4, 3];
                for (int i = 1; i < 4; i++)
                {
                    BestmatchPlayer.instance.savedUpcomingRing[i, 0] = data.matchSavedUpcomingRing[i, 0];

                    BestmatchPlayer.instance.savedUpcomingRing[i, 1] = data.matchSavedUpcomingRing[i, 1];

                    BestmatchPlayer.instance.savedUpcomingRing[i, 2] = data.matchSavedUpcomingRing[i, 2];
                }
            }
            else
            {
                BestmatchPlayer.instance.savedUpcomingRing = null;
                thereIsSavedMatch = false;
            }

            // savedDroppedRing is replaced by a zeroed array before the copy, so it is never null
            // once a load reaches this point.
            BestmatchPlayer.instance.savedDroppedRing = new int[4]; //for safety reasons it will be an array in any case.

            if (data.matchDroppedRing[3] != 0)
            {
                BestmatchPlayer.instance.savedDroppedRing[0] = data.matchDroppedRing[0];

                BestmatchPlayer.instance.savedDroppedRing[1] = data.matchDroppedRing[1];

                BestmatchPlayer.instance.savedDroppedRing[2] = data.matchDroppedRing[2];

                BestmatchPlayer.instance.savedDroppedRing[3] = data.matchDroppedRing[3];
            }
            else
            {
                ClearAllTimeBestMatchData(); //no dropped ring - match not finished - this data shouldn't be in here.
                thereIsSavedMatch = false;
            }
        }

        return thereIsSavedMatch;
    }

    //the rest of the methods--------------------------------------------------------------

    public static void ClearGameData()
    {
        if (GameController.instance.gameMode == GameMode.Arcade)
        {
            ClearData(arcadeGameSaveFile);
        }
        else
        {
            ClearData(gameSaveFile);
        }
    }

    public static void ClearPlayerData()
    {
        ClearData(playerInfoFile);
    }

    public static void ClearBestMatchData()
    {
        ClearData(bestMatchFile);
    }

    public static void ClearAllTimeBestMatchData()
    {
        ClearData(allTimeBestMatchFile);
    }

    /// <summary>
    /// A missing file is a no-op. Failures are logged rather than thrown, so callers carry on
    /// regardless.
    /// </summary>
    public static void ClearData(string filePath)
    {
        bool fileExists = false;

        //attempt to access the file
        try
        {
            fileExists = File.Exists(filePath);
        }
        catch (System.Exception e)
        {
            Debug.Log("Failed to access file. Reason: " + e.Message);
        }

        if (fileExists)
        {
            //try to delete all saved data
            try
            {
                File.Delete(filePath);
            }
            catch (System.Exception e)
            {
                Debug.Log("Failed to delete game save file. Reason: " + e.Message);
            }
        }
    }

    /// <summary>
    /// A missing all-time file resets the match stats to their defaults and saves player info
    /// straight away, so the player file no longer shows a best match that has no setup.
    /// </summary>
    public static void CheckAllTimeBestMatchData()
    {
        bool fileExists = false;

        //attempt to access the match file.
        try
        {
            fileExists = File.Exists(allTimeBestMatchFile);
        }
        catch (System.Exception e)
        {
            Debug.Log("Failed to access file.Reason: " + e.Message);
        }

        //If no match file
        //this scenario can only take place when the first match has not been played.
        //When player quits the game without finishing any match, no match will be saved, so the following lines redirects the program to set variables accordingly (resets match mode info).

        if (!fileExists)
        {
            GameManager.instance.allTimeBestMatchCount = 2;
            GameManager.instance.allTimeBestMatchChainScore = 0;
            // SetPlayerInfo rewrites every player field from the live managers, so anything not
            // yet loaded by GetPlayerInfo is saved as it currently stands.
            SetPlayerInfo();
        }
    }
}
