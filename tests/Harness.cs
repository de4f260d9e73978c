using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// SaveLoadManager fixes its file paths once per process: every test uses this one data folder,
// emptied before each start.
public static class Harness
{
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    public static void Start(params string[] args)
    {
        if (Directory.Exists(Data)) Directory.Delete(Data, true);
        // A fixed seed unless the test gives its own: the same rings on every run.
        string[] all = new string[args.Length + 4];
        all[0] = "--seed";
        all[1] = "1";
        args.CopyTo(all, 2);
        all[args.Length + 2] = "--data";
        all[args.Length + 3] = Data;
        Session.Start(all);
    }

    // A game past the first-game tutorial, started with the mode's menu button.
    public static GameManager Play(string mode = "Classic", params string[] args)
    {
        Start(args);
        GameController.instance.tutorialCompleted = true;
        Session.Run("press Play" + mode);
        return GameManager.instance;
    }

    // Lays out the board anew; each ring is "x y R1/0" as `show` writes it (type, outer/inner).
    public static void Board(params string[] rings)
    {
        GameManager gm = GameManager.instance;
        foreach (RingObjectController r in gm.ringsOnBoard.ToArray())
        {
            r.RemoveRingObjectFromBoard();
            r.DestroyRingObject();
        }
        foreach (string ring in rings)
        {
            string[] p = ring.Split(' ');
            int[] c = Colours(p[2]);
            gm.InstantiateRingObject(int.Parse(p[0]), int.Parse(p[1]), c[1], c[0], Type(p[2]));
        }
        Engine.Frame(1f / 60f);
    }

    // 24 rings, no colour twice in a row or column; (4, 4) is left for the ring in slot 1.
    public static void FullBoard()
    {
        string[] rings = new string[24];
        for (int i = 0; i < 24; i++) rings[i] = i % 5 + " " + i / 5 + " R" + ((i % 5 + 2 * (i / 5)) % 5 + 1) + "/0";
        Board(rings);
        Next("R3/0");
    }

    // Gives the ring in slot 1 a type and colours, e.g. "W4/0".
    public static void Next(string ring)
    {
        RingObjectController r = GameManager.instance.nextRing[1].GetComponent<RingObjectController>();
        int[] c = Colours(ring);
        r.type = Type(ring);
        r.outerRingColor = c[0];
        r.innerCircleColor = c[1];
    }

    static RingType Type(string ring) => (RingType)"RWSCB".IndexOf(ring[0]);

    static int[] Colours(string ring)
    {
        string[] oi = ring.Substring(1).Split('/');
        return new[] { int.Parse(oi[0]), int.Parse(oi[1]) };
    }
}
