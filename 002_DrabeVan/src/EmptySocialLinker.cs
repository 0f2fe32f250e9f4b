/*
 * Implements ISocialLinker explicitly so that every member shown does nothing. The two members
 * that return values return null, and no method ever invokes the callback it is given.
 */
using System;
using UnityEngine.SocialPlatforms;


namespace DrabeVan
{
	public class EmptySocialLinker: ISocialLinker
	{
		ILocalUser ISocialLinker.localUser
		{
			get
			{
				// Callers must handle a null local user, because nothing here ever sets one.
				return null;
			}
		}

		/// <summary>
		/// The callback is dropped, so callers never receive a true or false result.
		/// </summary>
		void ISocialLinker.Authenticate(Action<bool> callback)
		{
		}

		void ISocialLinker.Initialize()
		{
		}

		void ISocialLinker.LoadAchievements(Action<IAchievement[]> callback)
		{
		}

		void ISocialLinker.LoadAchievementsDesc(Action<IAchievementDescription[]> callback)
		{
		}

		void ISocialLinker.LoadFriends(Action<bool, IUserProfile[]> callback)
		{
		}

		ILeaderboard ISocialLinker.LoadLeaderboard(string leaderboardId, Range range,
			Action<bool> callback, UserScope userScope, TimeScope timeScope)
		{
			// Returns null rather than an empty leaderboard, and the callback is not run.
			return null;
		}

		void ISocialLinker.LoadScores(string leadboardId, Action<IScore[]> callback)
		{
		}

		void ISocialLinker.LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
		}

		void ISocialLinker.ReportAchievementProgress(string id, float progress,
			Action<bool> callback)
		{
		}

		void ISocialLinker.ReportScore(string id, int score, Action<bool> callback)
		{
		}

		void ISocialLinker.ResetAchievements()
		{
		}

		void ISocialLinker.ShowAchievement()
		{
		}

		void ISocialLinker.ShowDefaultAchievementCompletionBanner(bool enable)
		{
		}

		void ISocialLinker.ShowLeaderboard()
		{
		}
	}
}
