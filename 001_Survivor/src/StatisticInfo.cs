/*
 * Accumulates lifetime play statistics across runs. UpdateOnGameOver folds one finished
 * GameProgress into the running totals and keeps the best damage and combo values seen so far. It
 * counts the run as a win, a demo end or a loss by its status, then works out the coins carried
 * into the next play.
 */
namespace Survivor
{
    [System.Serializable]
	public class StatisticInfo
	{
		public string hint = ConstValue.HINT_TO_HACKER;
		public double totalPlaySec;
		public string totalPlayTime = string.Empty;
		public int totalBeatBossCnt;
		public int totalBeatEliteCnt;
        public int totalBeatLevelCnt;
		public int totalGotCoinCnt;
		public int totalKillEnemyCnt;
		public int onceMaxMakedDmg;
		public int onceMaxComboCnt;
		public int totalWinCnt;
		public int totalDemoWinCnt;
		public int totalLoseCnt;
		public int totalStatisticCnt;
		// compute
		public double quickestWinSec = -1;
		public string quickestWinTime = string.Empty;
		public double quickestDemoWinSec = -1;
		public string quickestDemoWinTime = string.Empty;

		public int lastCoinCnt;
		public int lastKillCoinCnt;

		public void UpdateOnGameOver( GameProgress gameProgress )
		{
			totalStatisticCnt++;
			// update base statistic info
			totalPlaySec += gameProgress.totalPlaySec;
			// The hh\:mm\:ss format shows only the hours part of the TimeSpan and not its day
			// count, so 90000 seconds shows as 01:00:00.
			totalPlayTime = System.TimeSpan.FromSeconds( totalPlaySec ).ToString( @"hh\:mm\:ss" );
			totalBeatBossCnt += gameProgress.GetBeatBossCnt();
			totalBeatEliteCnt += gameProgress.GetBeatEliteCnt();
            totalBeatLevelCnt += gameProgress.levelOfTotal;
			totalGotCoinCnt += gameProgress.arenaKeepInfo.totalGotCoinAmount;
			totalKillEnemyCnt += gameProgress.arenaKeepInfo.totalKillEnemyCnt;
			if ( onceMaxMakedDmg < gameProgress.arenaKeepInfo.onceMaxMakedDmg )
			{
				onceMaxMakedDmg = gameProgress.arenaKeepInfo.onceMaxMakedDmg;
			}
			if ( onceMaxComboCnt < gameProgress.arenaKeepInfo.onceMaxComboCnt )
			{
				onceMaxComboCnt = gameProgress.arenaKeepInfo.onceMaxComboCnt;
			}

			switch ( gameProgress.status )
			{
				case GameProgressStatus.Win:
					totalWinCnt++;
					// The first win records its time, and later wins replace it only when faster:
					// with 120 stored, a 90-second win stores 90.
					if ( quickestWinSec <= 0 || quickestWinSec > gameProgress.totalPlaySec )
					{
						quickestWinSec = gameProgress.totalPlaySec;
						quickestWinTime = System.TimeSpan.FromSeconds( quickestWinSec ).ToString( @"hh\:mm\:ss" );
					}
					break;
				case GameProgressStatus.DemoEnd:
					totalDemoWinCnt++;
					if ( quickestDemoWinSec <= 0 || quickestDemoWinSec > gameProgress.totalPlaySec )
					{
						quickestDemoWinSec = gameProgress.totalPlaySec;
						quickestDemoWinTime = System.TimeSpan.FromSeconds( quickestDemoWinSec ).ToString( @"hh\:mm\:ss" );
					}
					break;
				case GameProgressStatus.Normal:
				// Normal and any other status count as a loss.
				default:
					totalLoseCnt++;
					break;
			}

			// compute kill info
			var localCoinCnt = lastCoinCnt;
			lastKillCoinCnt = gameProgress.GetKillCoinByBeatBoss() + gameProgress.GetKillCoinByBeatElite()
			                  + gameProgress.GetKillCoinByLeftCoin(localCoinCnt);
			lastCoinCnt = gameProgress.GetLeftCoinForNextPlay(localCoinCnt);
		}
	}
}
