/*
 * Abstracts a social platform service built on UnityEngine.SocialPlatforms types, covering
 * authentication, achievements, leaderboards, scores and user profiles; results come back through
 * callbacks rather than return values.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

namespace DrabeVan
{
    /// <summary>
    /// Social Linker Contract
    /// </summary>
    public interface ISocialLinker
    {
        ILocalUser localUser { get; }

        void Initialize();
        void Authenticate(Action<bool> callback);
        void ShowDefaultAchievementCompletionBanner(bool enable);
        void ShowLeaderboard();
        void ShowAchievement();
        void ReportAchievementProgress(string id, float progress, Action<bool> callback);
        void ReportScore(string id, int score, Action<bool> callback);
        void ResetAchievements();
        void LoadAchievements(Action<IAchievement[]> callback);
        void LoadScores(string leadboardId, Action<IScore[]> callback);
        void LoadAchievementsDesc(Action<IAchievementDescription[]> callback);
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        /// <summary>
        /// The callback gets a flag along with the friend profiles.
        /// </summary>
        void LoadFriends(Action<bool, IUserProfile[]> callback);

        /// <summary>
        /// Unlike the other loaders, this one also returns the ILeaderboard directly; when omitted,
        /// the scope is global and all-time.
        /// </summary>
        ILeaderboard LoadLeaderboard(
            string leaderboardId,
            Range range,
            Action<bool> callback,
            UserScope userScope = UserScope.Global,
            TimeScope timeScope = TimeScope.AllTime);
    }
}
