using System;
using System.IO;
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
        string[] all = new string[args.Length + 2];
        args.CopyTo(all, 0);
        all[args.Length] = "--data";
        all[args.Length + 1] = Data;
        Session.Start(all);
    }
}
