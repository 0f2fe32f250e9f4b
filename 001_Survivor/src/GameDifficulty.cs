/*
 * Maps a signed difficulty level to one of three difficulty types, maps a type back to a level,
 * and gives the localized name of a level. Only the sign of the level matters, so levels -3 and -1
 * both give Rookie.
 */
namespace Survivor
{
    /// <summary>
    /// Converts between the stored difficulty level and GameDifficultyType. The level is a
    /// number: below 0 is Rookie, 0 is General, above 0 is Challenge.
    /// </summary>
    public static class GameDifficulty
    {
        public static GameDifficultyType GetDifficultyType(int difficultyLevel)
        {
            if (difficultyLevel < 0)
            {
                return GameDifficultyType.Rookie;
            }

            if (difficultyLevel > 0)
            {
                return GameDifficultyType.Challenge;
            }

            // Only zero reaches here, because both signs return earlier.
            return GameDifficultyType.General;
        }

        public static int GetGameDifficultyLevel(GameDifficultyType difficultyType)
        {
            // The reverse mapping gives the levels -1, 0 and 1, so a stored level of 5 comes back
            // as 1 after a round trip; any type other than Rookie or Challenge maps to 0.
            switch (difficultyType)
            {
                case GameDifficultyType.Rookie:
                    return -1;
                case GameDifficultyType.Challenge:
                    return 1;
                default:
                    return 0;
            }
        }

        public static string GetDifficultyStr(int difficultyLevel)
        {
            // Goes through GetDifficultyType, so the name follows the same sign rule as the type.
            switch (GetDifficultyType(difficultyLevel))
            {
                case GameDifficultyType.Rookie:
                    return StringDB_General.instance.GetLocString(StringDB_General_Keys.GameDifficulty_Rookie);
                case GameDifficultyType.Challenge:
                    return StringDB_General.instance.GetLocString(StringDB_General_Keys.GameDifficulty_Challenge);
                default:
                    return StringDB_General.instance.GetLocString(StringDB_General_Keys.GameDifficulty_General);
            }
        }
    }
}
