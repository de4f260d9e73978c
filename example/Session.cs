/*
 * Drives the game from text for the program and the tests. Start parses the options, resets the
 * engine and the service libraries, sets screen and save path, registers and loads MainScene, and
 * runs a second of frames. After that, each Run call turns one command line into pointer, key or
 * pause input for Engine, advances a fixed number of 1/60 s frames, and returns either nothing or
 * text. Show builds that text from the live GameManager and MenuController singletons, including
 * the board laid out row by row.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

// Plays the engine's part for the program and the tests: options, the scene load, the frames,
// the commands and the text view of the screen.
public static class Session
{
    /// <summary>
    /// Every frame advances by 1/60 s, so durations convert to frame counts; for example, one
    /// second is 60 frames.
    /// </summary>
    const float Dt = 1f / 60f;
    const string Usage = "commands: press NAME | drag next X Y | drag next trash | drag gift X Y | tap giftbox | tap trash | back | wait SECONDS | pause | resume | quit | show";

    public static bool Quit => Engine.quitRequested;

    public static void Start(string[] args)
    {
        int width = 1080, height = 1920;
        string data = "save";
        int? seed = null;
        // Options are read as name and value pairs; a last argument without a value is ignored,
        // and an unknown name is reported but not fatal. Example: --screen 720x1280 --seed 5.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string v = args[i + 1];
            if (args[i] == "--screen")
            {
                string[] wh = v.Split('x');
                width = int.Parse(wh[0]);
                height = int.Parse(wh[1]);
            }
            else if (args[i] == "--data") data = v;
            else if (args[i] == "--seed") seed = int.Parse(v);
            else Console.WriteLine("unknown option " + args[i]);
        }
        // Engine.Reset comes before seeding, so the seed set next is the one the scene sees.
        Engine.Reset();
        if (seed.HasValue) Random.InitState(seed.Value);
        PlayGamesPlatform.Reset();
        Advertisement.Reset();
        UnityPurchasing.Reset();
        Screen.width = width;
        Screen.height = height;
        Screen.dpi = 420;
        // The save directory is created if missing and becomes Application.persistentDataPath, so
        // save files go under it (default "save").
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;
        UnityPurchasing.SetPrice(IAPManager.coinPackSmall_Consumable, "$0.99", 0.99m, "USD");
        UnityPurchasing.SetPrice(IAPManager.coinPackLarge_Consumable, "$4.99", 4.99m, "USD");
        UnityPurchasing.SetPrice(IAPManager.doubleCoins_NonConsumable, "$1.99", 1.99m, "USD");
        UnityPurchasing.SetPrice(IAPManager.noAds_NonConsumable, "$2.99", 2.99m, "USD");
        Scenes.Register();
        Engine.LoadScene("MainScene");
        // Runs 60 frames, so the scripts' startup has happened before the first command.
        Frames(1);
    }

    static void Frames(float seconds)
    {
        // The seconds are rounded to whole frames: 1 gives 60, 0.1 gives 6 and 3·Dt gives 3. A
        // zero or negative duration runs none, and the loop stops early once quit is requested.
        for (int i = (int)Math.Round(seconds / Dt); i > 0 && !Quit; i--) Engine.Frame(Dt);
    }

    public static string Run(string line)
    {
        // A null separator splits on any whitespace, and empty entries are dropped, so extra
        // spaces do not matter.
        string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return "";
        // The key is the command word followed by its token count; for example, "drag next 2 3"
        // becomes "drag4". Any word with the wrong count falls through to the usage message.
        switch (a[0] + a.Length)
        {
            case "press2":
                MenuController.instance.CallMethod(a[1]);
                Frames(1);
                return "";
            case "drag3":
            case "drag4":
                return Drag(a);
            case "tap2":
                // Only giftbox and trash are accepted; any other name, or a missing tagged object,
                // breaks out to the usage message.
                GameObject target = a[1] == "giftbox" ? GameObject.FindWithTag("GiftBox") : a[1] == "trash" ? GameObject.FindWithTag("TrashCan") : null;
                if (target == null) break;
                Vector3 p = ToScreen(target.transform.position);
                // A tap is one frame with the pointer down on the target's screen position, then a
                // release, then a second of frames for its effects.
                Input.SetPointer(p, true);
                Engine.Frame(Dt);
                Input.SetPointer(p, false);
                Frames(1);
                return "";
            case "back1":
                Input.SetKey(KeyCode.Escape, true);
                Engine.Frame(Dt);
                Input.SetKey(KeyCode.Escape, false);
                Frames(1);
                return "";
            case "wait2":
                // Parsed with the invariant culture, so "wait 0.5" means half a second (30 frames)
                // whatever the locale; an unparsable number gives the usage message.
                if (!float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) break;
                Frames(seconds);
                return "";
            case "pause1":
            case "resume1":
                // True for pause and false for resume, followed by 6 frames.
                Engine.SendApplicationPause(a[0] == "pause");
                Frames(0.1f);
                return "";
            case "quit1":
                Application.Quit();
                return "";
            case "show1":
                return Show();
        }
        return "unknown command '" + line.Trim() + "'; " + Usage;
    }

    /// <summary>
    /// Pointer input is in screen coordinates, so world positions pass through the main camera
    /// first.
    /// </summary>
    static Vector3 ToScreen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    // A finger drag: down on the object, ten moves to the target, a short hold, release.
    static string Drag(string[] a)
    {
        GameManager gm = GameManager.instance;
        GameObject obj = null;
        // "next" takes the ring in upcoming slot 1; "gift" takes the first GiftController under
        // the gift box, which exists only while a gift is out.
        if (a[1] == "next") obj = gm.nextRing[1];
        else if (a[1] == "gift")
        {
            GiftController gift = gm.giftBoxController.GetComponentInChildren<GiftController>();
            if (gift != null) obj = gift.gameObject;
        }
        Vector3 to;
        // The target is checked before the object: trash is accepted only in the three-token form,
        // and a cell must lie within the board and exist, for example "drag next 2 3" targets
        // grids2D[2, 3].
        if (a.Length == 3 && a[2] == "trash") to = GameObject.FindWithTag("TrashCan").transform.position;
        else if (a.Length == 4 && int.TryParse(a[2], out int x) && int.TryParse(a[3], out int y) && x >= 0 && y >= 0
            && gm.grids2D != null && x < gm.gridWidth && y < gm.gridHeigth && gm.grids2D[x, y] != null)
            to = gm.grids2D[x, y].transform.position;
        else return "cannot drag there; " + Usage;
        // A valid target with nothing to move returns this message without sending any input.
        if (obj == null) return "nothing to drag";
        Vector3 from = ToScreen(obj.transform.position), end = ToScreen(to);
        // Pointer down on the object for one frame, so EasyTouch can pick it before it moves.
        Input.SetPointer(from, true);
        Engine.Frame(Dt);
        // Ten frames moving 10%, 20% ... 100% of the way to the target.
        for (int i = 1; i <= 10; i++)
        {
            Input.SetPointer(Vector3.Lerp(from, end, i / 10f), true);
            Engine.Frame(Dt);
        }
        // Three more frames held at the target before the release.
        Frames(3 * Dt);
        Input.SetPointer(end, false);
        float t = 0;
        // Waits at least 1.5 s (90 frames), then keeps going while GameManager still reports
        // lookingForMatches, stopping at 30 s or on quit; after that, one more second of frames.
        for (; t < 30 && (t < 1.5f || GameManager.instance != null && GameManager.instance.lookingForMatches) && !Quit; t += Dt) Engine.Frame(Dt);
        Frames(1);
        return "";
    }

    static string Show()
    {
        GameManager gm = GameManager.instance;
        MenuController mc = MenuController.instance;
        StringBuilder s = new StringBuilder();
        s.Append("scene: ").Append(SceneManager.GetActiveScene().name);
        s.Append("  popup: ").Append(mc == null || mc.currentPopup == null ? "-" : mc.currentPopup);
        if (gm == null) return s.ToString();
        s.Append("  home: ").Append(gm.home.activeSelf ? "shown" : "hidden");
        s.Append("\nscore: ").Append(gm.scoreText.text).Append("  best: ").Append(gm.maximumScoreText.text);
        s.Append("  coins: ").Append(gm.coinCountText.text).Append("  trash: ").Append(gm.trashPriceText.text);
        // The gift progress is read from the fill's x scale with two decimals; for example, 0.35
        // means 35% of the way to a gift.
        s.Append("  gift: ").Append(gm.circularProgressBar.fill.localScale.x.ToString("0.00", CultureInfo.InvariantCulture));
        if (gm.giftBoxController.giftBoxOnImage.activeSelf) s.Append(" (ready)");
        GiftController gift = gm.giftBoxController.GetComponentInChildren<GiftController>(true);
        // The clone suffix is stripped from the gift's name, and an inactive gift is marked
        // hidden.
        if (gift != null) s.Append(" (").Append(gift.name.Replace("(Clone)", "")).Append(gift.gameObject.activeSelf ? ")" : ", hidden)");
        // With no board yet, one line replaces the grid; otherwise rows are printed from the top
        // row (gridHeigth - 1) down to 0, each labeled with its y.
        if (gm.grids2D == null || gm.grids2D[0, 0] == null) s.Append("\nboard: none");
        else
            for (int y = gm.gridHeigth - 1; y >= 0; y--)
            {
                string row = y.ToString();
                // Each cell is padded to four characters, and trailing spaces are trimmed off the
                // row.
                for (int x = 0; x < gm.gridWidth; x++) row += " " + Ring(gm.ringsOnBoard2D[x, y]).PadRight(4);
                s.Append('\n').Append(row.TrimEnd());
            }
        // The game-over line appears only while that popup is active in the hierarchy.
        if (gm.popupGameOver.activeInHierarchy)
        {
            DisplayScore d = gm.popupGameOver.GetComponent<DisplayScore>();
            s.Append("\ngame over: score ").Append(d.currentScoreValue.text).Append("  coins ").Append(d.currentCoinsValue.text)
                .Append("  ").Append(gm.popupGameOver.GetComponent<MessageManager>().messageText.text)
                .Append(d.highScoreBadge.activeSelf ? "  high score" : "").Append(d.watchBestMatchButton.activeSelf ? "  watch best chain" : "");
        }
        s.Append("\nnext:");
        // Upcoming slots 1 to 3, with "-" for an empty slot.
        for (int i = 1; i < 4; i++) s.Append(' ').Append(gm.nextRing[i] == null ? "-" : Ring(gm.nextRing[i].GetComponent<RingObjectController>()));
        return s.ToString();
    }

    /// <summary>
    /// An empty cell prints "."; otherwise the ring type's numeric value indexes the letter string,
    /// followed by outer/inner colors, so a type 1 ring with outer 2 and inner 3 prints the
    /// string's second letter then "2/3".
    /// </summary>
    static string Ring(RingObjectController r) => r == null ? "." : "RWSCB"[(int)r.type] + "" + r.outerRingColor + "/" + r.innerCircleColor;
}
