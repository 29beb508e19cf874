// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): Social
// forwards to the active platform, which a platform sets when it is activated.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        IUserProfile[] friends { get; }
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        bool completed { get; }
        bool hidden { get; }
        DateTime lastReportedDate { get; }
    }

    public interface IScore
    {
        string leaderboardID { get; }
        long value { get; }
        DateTime date { get; }
        string userID { get; }
        int rank { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadAchievements(Action<IAchievement[]> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) { Active.LoadScores(leaderboardID, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
    }
}
