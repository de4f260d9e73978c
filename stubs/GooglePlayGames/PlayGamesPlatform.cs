// Stand-in for Google Play Games: sign-in, achievements and leaderboards kept in memory, shown in the log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder { public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration(); }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>
        /// The user name here is always "Player", while Play Games gives the signed-in player's own
        /// name.
        /// </summary>
        class User : ILocalUser { public bool authenticated { get; set; } public string userName => "Player"; }

        public static PlayGamesPlatform Instance { get; private set; }
        public static bool DebugLogEnabled;
        public static HashSet<string> unlocked = new HashSet<string>();
        public static Dictionary<string, long> bestScores = new Dictionary<string, long>();

        readonly User user = new User();
        public ILocalUser localUser => user;

        public static void InitializeInstance(PlayGamesClientConfiguration config) { if (Instance == null) Instance = new PlayGamesPlatform(); }

        public static PlayGamesPlatform Activate()
        {
            InitializeInstance(null);
            Social.Active = Instance;
            return Instance;
        }

        // For tests: signed out, nothing kept.
        public static void Reset()
        {
            Social.Active = Instance = null;
            unlocked.Clear();
            bestScores.Clear();
        }

        // No account is signed in at start: a silent sign-in fails, an interactive one succeeds.
        public void Authenticate(Action<bool> callback, bool silent)
        {
            if (!silent) user.authenticated = true;
            callback?.Invoke(user.authenticated);
        }

        public void ReportProgress(string id, double progress, Action<bool> callback)
        {
            if (user.authenticated && progress >= 100) unlocked.Add(id);
            callback?.Invoke(user.authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            // A higher score always counts as the best here, while a real leaderboard ranks scores
            // in the order set in its configuration, which can put lower scores first.
            if (user.authenticated && (!bestScores.TryGetValue(board, out long best) || score > best)) bestScores[board] = score;
            callback?.Invoke(user.authenticated);
        }

        public void ShowLeaderboardUI(string id = null) =>
            Show("leaderboards", bestScores.Where(s => id == null || s.Key == id).Select(s => s.Key + "=" + s.Value));

        public void ShowAchievementsUI() => Show("achievements", unlocked);

        static void Show(string what, IEnumerable<string> items) =>
            Engine.Log("Play Games " + what + ": " + (items.Any() ? string.Join(", ", items) : "none"));
    }
}
