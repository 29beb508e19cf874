// Stand-in for the Google Play Games plug-in (a sign-in service): the platform Social forwards to
// once activated. The player on the device is set by the caller (a test or the host); with none,
// sign-in fails. Achievements and scores are kept as they are reported.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesUserProfile : IUserProfile
    {
        public PlayGamesUserProfile(string id, string userName) { this.id = id; this.userName = userName; }
        public string id { get; private set; }
        public string userName { get; private set; }
        public override string ToString() { return userName + " (" + id + ")"; }
    }

    public class PlayGamesAchievement : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100; } }
        /// <summary>
        /// Always false in this stub, so no achievement is ever reported as hidden.
        /// </summary>
        public bool hidden { get { return false; } }
        public DateTime lastReportedDate { get; set; }
    }

    public class PlayGamesScore : IScore
    {
        public string leaderboardID { get; set; }
        public long value { get; set; }
        public DateTime date { get; set; }
        public string userID { get; set; }
        public int rank { get; set; }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        bool signedIn;

        public bool authenticated { get { return signedIn; } }
        public string id { get { return signedIn ? PlayGamesPlatform.PlayerId : string.Empty; } }
        public string userName { get { return signedIn ? PlayGamesPlatform.PlayerName : string.Empty; } }
        public IUserProfile[] friends { get; private set; } = new IUserProfile[0];

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in here succeeds exactly when PlayerId is non-null, and the callback runs
            // before Authenticate returns, with no sign-in through Google Play as the plug-in
            // does.
            signedIn = PlayGamesPlatform.PlayerId != null;
            callback(signedIn);
        }

        public void LoadFriends(Action<bool> callback)
        {
            if (signedIn)
                friends = PlayGamesPlatform.PlayerFriends.ToArray();
            callback(signedIn);
        }

        public string GetIdToken() { return signedIn ? PlayGamesPlatform.PlayerIdToken : null; }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>The player signed in on the device, set by the caller; a null id means none.</summary>
        public static string PlayerId, PlayerName, PlayerIdToken;
        public static List<IUserProfile> PlayerFriends = new List<IUserProfile>();
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; }

        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        readonly Dictionary<string, PlayGamesAchievement> achievements = new Dictionary<string, PlayGamesAchievement>();
        readonly List<PlayGamesScore> scores = new List<PlayGamesScore>();

        public PlayGamesClientConfiguration configuration { get; private set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform { configuration = configuration };
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (user.authenticated)
                achievements[achievementID] = new PlayGamesAchievement { id = achievementID, percentCompleted = progress, lastReportedDate = DateTime.Now };
            callback(user.authenticated);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            // Returns only achievements reported in this run, not every achievement the game
            // defines.
            callback(achievements.Values.ToArray());
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
                scores.Add(new PlayGamesScore { leaderboardID = board, value = score, userID = user.id, date = DateTime.Now });
            callback(user.authenticated);
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            // Ranks come from scores reported in this process, every report kept, highest first:
            // reports of 50, 80 and 80 give 80, 80, 50 with ranks 1, 2, 3, none shared.
            PlayGamesScore[] board = scores.Where(s => s.leaderboardID == leaderboardID).OrderByDescending(s => s.value).ToArray();
            for (int i = 0; i < board.Length; i++)
                board[i].rank = i + 1;
            callback(board);
        }
    }
}
