using System.Linq;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class ServiceTests
{
    static void Run(params string[] lines) { foreach (string l in lines) Assert.Equal("", Session.Run(l)); }

    // Row 4 chains twice when a green ring drops at (0, 4): the greens match, (2, 4) turns orange,
    // the oranges match, and the board is empty.
    static void DropTwoRoundChain()
    {
        // Needs the ring queued in slot 1 to be replaced, so Next runs after Board.
        Harness.Board("1 4 R2/0", "2 4 R2/4", "3 4 R4/0", "4 4 R4/0");
        Harness.Next("R2/0");
        Run("drag next 0 4");
    }

    static void SetChainLength(int length)
    {
        // chainLength is private, so it is set by reflection. The frame after it lets per-frame
        // code see the new value before the test goes on.
        typeof(GameManager).GetField("chainLength", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameManager.instance, length);
        Engine.Frame(1f / 60);
    }

    [Fact]
    public void SoundRaisesMatchPitchInAChainRandomizesDropsAndReadsSettingsAtStart()
    {
        Harness.Start();
        SoundManager sm = SoundManager.instance;
        Assert.True(sm.musicSource.isPlaying);
        GameController.instance.tutorialCompleted = true;
        Run("press PlayClassic", "wait 2");
        Assert.True(sm.musicSource.isPlaying);
        // After the wait, lastPitch is ignored. The first match pitch is random in 0.9 to 1.1, and
        // the second round adds 0.05, giving at most 1.15. Drop pitch stays random in 0.9 to 1.1.
        sm.lastPitch = 1.5f;
        DropTwoRoundChain();
        Assert.InRange(sm.efxSource.pitch, 0.9f, 1.1f);
        Assert.InRange(sm.matchSoundSource.pitch, 0.95f, 1.15f);
        Assert.True(sm.matchSoundSource.isPlaying);
        Harness.FullBoard();
        GameManager.instance.giftBoxController.giftUnlockIsFree = false;
        Run("drag next 4 4", "wait 1");
        // Music stops at game over and restarts once double coins is declined.
        Assert.False(sm.musicSource.isPlaying);
        Run("press DoubleCoinsNo");
        Assert.True(sm.musicSource.isPlaying);
        Run("press ToggleMusic", "press ToggleSoundEffects");
        // The restarted session reads both toggles from prefs and mutes every source at start,
        // with the icons to match.
        Session.Start(new[] { "--data", Harness.Data });
        sm = SoundManager.instance;
        MenuController mc = MenuController.instance;
        Assert.True(sm.musicSource.mute && sm.efxSource.mute && sm.efxSource2.mute && sm.matchSoundSource.mute && sm.bonusSoundSource.mute);
        Assert.True(mc.musicOffImage_Pause.activeSelf && mc.soundFXOffSign_Settings.activeSelf && !mc.soundFXOnImage_Pause.activeSelf);
    }

    [Fact]
    public void MatchPitchRisesWithinTwoSecondsWrapsPastTwoAndRestartsAtRandomLater()
    {
        Harness.Start();
        SoundManager sm = SoundManager.instance;
        // Waiting 2 s first puts the match outside the chaining window, so the start pitch is
        // random.
        Run("wait 2");
        sm.lastPitch = 1.5f;
        sm.PlayMatchSound(null);
        float start = sm.matchSoundSource.pitch;
        Assert.InRange(start, 0.9f, 1.1f);
        Run("wait 1.9");
        sm.PlayMatchSound(null);
        // A match within 2 s raises the pitch by 0.05.
        Assert.Equal(start + 0.05f, sm.matchSoundSource.pitch, 4);
        sm.lastPitch = 1.96f;
        // 1.96 + 0.05 passes 2, so the pitch wraps to 1. The next match gives 1.05.
        sm.PlayMatchSound(null);
        Assert.Equal(1f, sm.matchSoundSource.pitch);
        sm.PlayMatchSound(null);
        Assert.Equal(1.05f, sm.lastPitch, 4);
        // After 2.1 s without a match the pitch restarts at random, whatever lastPitch holds.
        Run("wait 2.1");
        sm.lastPitch = 1.5f;
        sm.PlayMatchSound(null);
        Assert.InRange(sm.matchSoundSource.pitch, 0.9f, 1.1f);
    }

    [Fact]
    public void GameServicesSignInOnDemandAndUnlockAChainAchievement()
    {
        Harness.Start();
        // Sign-in at startup fails. The achievements button then signs in and lists achievements.
        Assert.Contains("Sign-in failed...", Engine.log);
        Assert.False(Social.localUser.authenticated);
        Run("press ConnectToAchievements");
        Assert.True(Social.localUser.authenticated);
        Assert.Equal(new[] { "Signed in as: Player", "Play Games achievements: none" }, Engine.log.TakeLast(2));
        Run("press PlayClassic", "drag next 2 1", "drag next 0 4");
        Run("press ConnectToAchievements", "press ConnectToLeaderBoards");
        Assert.Contains("Play Games achievements: ACHIEVEMENT_ID_CHAIN_2", Engine.log);
        Assert.Equal("Play Games leaderboards: none", Engine.log.Last());
    }

    [Fact]
    public void AchievementsUnlockOnceEachAtTheirThresholdsInClassicOnly()
    {
        Harness.Start();
        GameController.instance.tutorialCompleted = true;
        Run("press ConnectToLeaderBoards");
        Assert.Equal(new[] { "Signed in as: Player", "Play Games leaderboards: none" }, Engine.log.TakeLast(2));
        Run("press PlayClassic");
        GameManager gm = GameManager.instance;
        gm.UpdateScore(1000);
        Assert.Equal(new[] { "ACHIEVEMENT_ID_SCORE_1K" }, PlayGamesPlatform.unlocked);
        gm.UpdateScore(49000);
        // Reaching 50000 total has unlocked eight score achievements.
        Assert.Equal(8, PlayGamesPlatform.unlocked.Count(a => a.StartsWith("ACHIEVEMENT_ID_SCORE")));
        PlayGamesPlatform.unlocked.Clear();
        DropTwoRoundChain();
        // The two-round chain that empties the board unlocks chain 2 and clean slate.
        Assert.Equal(new[] { "ACHIEVEMENT_ID_CHAIN_2", "ACHIEVEMENT_ID_CLEAN_SLATE" }, PlayGamesPlatform.unlocked.OrderBy(a => a));
        // Once each: the chain 2, clean slate and score achievements are not reported again.
        PlayGamesPlatform.unlocked.Clear();
        SetChainLength(9);
        gm.UpdateScore(1000);
        // A chain length of 9 unlocks chain 3 to 9 together. Achievements already unlocked, and
        // score thresholds already passed, are not reported again.
        Assert.Equal(Enumerable.Range(3, 7).Select(n => "ACHIEVEMENT_ID_CHAIN_" + n), PlayGamesPlatform.unlocked.OrderBy(a => a));

        // A fresh session in Arcade gives no achievement for the same chain, chain length or
        // score.
        Harness.Start();
        GameController.instance.tutorialCompleted = GameController.instance.tutorialArcadeCompleted = true;
        Run("press ConnectToAchievements", "press PlayArcade");
        DropTwoRoundChain();
        Assert.Empty(GameManager.instance.ringsOnBoard);
        SetChainLength(9);
        GameManager.instance.UpdateScore(50000);
        Assert.Empty(PlayGamesPlatform.unlocked);
    }

    static ObjectPooler Pool(bool hd, int amount)
    {
        ObjectPooler pool = new GameObject("ObjectPooler").AddComponent<ObjectPooler>();
        pool.objectToPool = GameManager.instance.ringPrefab;
        pool.objectToPool_HD = GameManager.instance.ringPrefabHD;
        pool.amountToPool = amount;
        // Prefills amountToPool inactive clones of the regular prefab, or of the tablet prefab
        // when hd is set.
        if (hd) pool.CreatePoolHD(); else pool.CreatePool();
        return pool;
    }

    [Fact]
    public void ObjectPoolerHandsOutItsRingsAndGrowsByOne()
    {
        Harness.Start();
        ObjectPooler pool = Pool(false, 2);
        Assert.Equal(2, pool.pooledObjects.Count);
        Assert.True(pool.pooledObjects.All(p => !p.gObj.activeSelf && p.gObj.name == "Ring(Clone)" && p.objController != null));
        // Two rings are handed out from the pool. The third finds none inactive, so the pool grows
        // by one to 3, and all three are different and active.
        PoolObject[] got = { pool.GetPooledObject(), pool.GetPooledObject(), pool.GetPooledObject() };
        Assert.Equal(3, pool.pooledObjects.Count);
        Assert.Equal(3, got.Distinct().Count());
        Assert.True(got.All(p => p.gObj.activeSelf && p.gObj.name == "Ring(Clone)"));
    }

    [Fact]
    public void ObjectPoolerReusesInactiveRingsGrowsWithTheTabletPrefabOrGivesNull()
    {
        // The tablet screen size goes with the tablet prefab.
        Harness.Start("--screen", "1536x2048");
        ObjectPooler pool = Pool(true, 1);
        Assert.Equal("Ring_HD(Clone)", pool.pooledObjects[0].gObj.name);
        PoolObject first = pool.GetPooledObject();
        first.gObj.SetActive(false);
        // Deactivating a handed-out ring returns it to the pool, and the same object comes back.
        Assert.Same(first, pool.GetPooledObject());
        PoolObject grown = pool.GetPooledObject();
        Assert.Equal("Ring_HD(Clone)", grown.gObj.name);
        // With growth off and no inactive ring, the pooler returns null and the count stays 2.
        pool.shouldExpand = false;
        Assert.Null(pool.GetPooledObject());
        Assert.Equal(2, pool.pooledObjects.Count);
    }

    [Fact]
    public void CheckPlayerPrefsSetsTheTutorialFlagsFromPlayerPrefs()
    {
        Harness.Start();
        GameController gc = GameController.instance;
        // Missing keys leave both flags false. Each flag follows its own int pref, with 1 as true.
        gc.CheckPlayerPrefs();
        Assert.False(gc.tutorialCompleted || gc.tutorialArcadeCompleted);
        PlayerPrefs.SetInt("tutorialCompleted", 1);
        PlayerPrefs.SetInt("tutorialArcadeCompleted", 0);
        gc.CheckPlayerPrefs();
        Assert.True(gc.tutorialCompleted && !gc.tutorialArcadeCompleted);
        PlayerPrefs.SetInt("tutorialArcadeCompleted", 1);
        gc.CheckPlayerPrefs();
        Assert.True(gc.tutorialArcadeCompleted);
    }
}
