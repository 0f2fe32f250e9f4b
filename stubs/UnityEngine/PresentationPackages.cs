// Stand-in for the Unity package types the game names: SpriteAtlas (U2D), PlayableDirector (Playables),
// PostProcessVolume/Profile (post-processing) and the SocialPlatforms interfaces; a plain stand-in, not Unity.
// No asset data exists here, so an atlas holds no sprites and a director plays nothing.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        /// <summary>The stand-in atlas is empty: always null.</summary>
        public Sprite GetSprite(string name)
        {
            return null;
        }
    }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessProfile : ScriptableObject
    {
    }

    public class PostProcessVolume : MonoBehaviour
    {
        public float weight = 1f;
        public PostProcessProfile profile { get; set; }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserScope
    {
        Global,
        FriendsOnly
    }

    public enum TimeScope
    {
        Today,
        Week,
        AllTime
    }

    public interface IUserProfile
    {
    }

    public interface ILocalUser : IUserProfile
    {
    }

    public interface IScore
    {
    }

    public interface IAchievement
    {
    }

    public interface IAchievementDescription
    {
    }

    public interface ILeaderboard
    {
    }
}
