/*
 * Records what the player has unlocked, seen and defeated as asset names in string lists, together
 * with a difficulty level, pack and trinket limits, and the highest defeated stage index. The
 * unlock and record methods add a name once and return false on null or duplicate input, and the
 * query methods check list membership. The GetUnlocked methods resolve names through a database
 * and remove from the stored list any name the database cannot find, so reading them also changes
 * this object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
	[Serializable]
	public class UnlockedInfo
	{
		/// <summary>
		/// These defaults apply when no save exists; the Update setters below store whatever value
		/// they are given, as is.
		/// </summary>
		public int difficultyLevel = 0;
        public int itemPackLimit = 1;
        public int trinketLimit = 2;
        /// <summary>
        /// -1 means no stage has been defeated yet.
        /// </summary>
        public int defeatIndexOfStage = -1;
        
        public List<string> unlockedCards = new List<string>();
        public List<string> unlockedItems = new List<string>();
        public List<string> unlockedTrinkets = new List<string>();
        public List<string> seenEnemys = new List<string>();
        public List<string> defeatEnemys = new List<string>();

        public void UpdateItemPackLimit( int limitValue )
        {
            itemPackLimit = limitValue;
        }

        public void UpdateTrinketLimit(int limitValue)
        {
            trinketLimit = limitValue;
        }

		public void UpdateDifficultyLevel( int difficultyLevel )
		{
			this.difficultyLevel = difficultyLevel;
		}

		/// <summary>
		/// Looks in all three unlock lists whether the data is a card, an item or a trinket, so a
		/// name in any list counts as unlocked.
		/// </summary>
		public bool IsUnlocked(CardData unlockCardData)
		{
			if (unlockCardData == null)
			{
				return false;
			}
			var name = unlockCardData.name;
			if (unlockedCards.Contains(name))
			{
				return true;
			}
			if (unlockedItems.Contains(name))
			{
				return true;
			}
			if (unlockedTrinkets.Contains(name))
			{
				return true;
			}
			return false;
		}

        public bool IsHaveSeen(EnemyData enemyData)
        {
            if ( enemyData == null )
            {
                return false;
            }
            var name = enemyData.name;
            if ( seenEnemys.Contains( name ) )
            {
                return true;
            }
            return false;
        }

        public bool DoSeeEnemy(EnemyData enemyData)
        {
            if ( enemyData == null )
            {
                Debug.LogWarning("DoSeeEnemy fail, enemyData is null");
                return false;
            }
            var name = enemyData.name;
            if ( seenEnemys.Contains( name ) )
            {
                Debug.LogWarningFormat("DoSeeEnemy fail, enemyData[{0}] is still unlocked", name);
                return false;
            }
            seenEnemys.Add( name );
            return true;
        }

        public bool DoDefeatEnemy( EnemyData enemyData )
        {
            if ( enemyData == null )
            {
                Debug.LogWarning( "DefeatEnemy fail, enemyData is null" );
                return false;
            }
            var name = enemyData.name;
            if ( defeatEnemys.Contains( name ) )
            {
                Debug.LogFormat( "DefeatEnemy fail, enemyData[{0}] is still defeat", name );
                return false;
            }
            defeatEnemys.Add( name );
            return true;
        }

        /// <summary>
        /// Only raises the record. With -1 stored, defeating stage 0 stores 0 and returns true;
        /// defeating 0 again, or a lower index, returns false.
        /// </summary>
        public bool DoDefeatNewStage( int currentDefeatStageIndex )
        {
            if ( defeatIndexOfStage < currentDefeatStageIndex )
            {
                defeatIndexOfStage = currentDefeatStageIndex;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps the record to a coin count: -1 gives 0, 0 gives 1, 1 gives 2, and 2 or higher gives
        /// 3.
        /// </summary>
        public int GetKillCoinByDefeatStages()
        {
            if (IsDefeatIndexStageThird())
            {
                return 3;
            }
            else if (IsDefeatIndexStageSecond())
            {
                return 2;
            }
            else if (IsDefeatIndexStageFirst())
            {
                return 1;
            }
            return 0;
        }

        // defint stage is defeat index >= 0
        public bool IsDefeatIndexStageFirst()
        {
            return defeatIndexOfStage >= 0;
        }
        // defint stage is defeat index >= 1
        public bool IsDefeatIndexStageSecond()
        {
            return defeatIndexOfStage >= 1;
        }
        // defint stage is defeat index >= 2
        public bool IsDefeatIndexStageThird()
        {
            return defeatIndexOfStage >= 2;
        }


        // Unlock Cards
        public bool UnlockCard( CardData unlockData )
		{
			if ( unlockData == null )
			{
				Debug.LogWarning( "UnlockCard fail, unlockData is null" );
				return false;
			}
			var unlockCardName = unlockData.name;
			
			List<string> unlockList = null;
			// Items and trinkets go to their own lists; everything else counts as a card.
			if ( unlockData.IsItem() )
			{
				unlockList = unlockedItems;
			}
			else if ( unlockData.IsTrinket() )
			{
				unlockList = unlockedTrinkets;
			}
			else
			{
				unlockList = unlockedCards;
			}
			
			// If the chosen list field is null, nothing is added and the call returns false.
			if( unlockList == null )
			{
				Debug.LogWarningFormat( "UnlockNewCard fail, unlockedList is null, unlockData[{0}]", unlockCardName );
				return false;
			}
			
			if( unlockList.Contains(unlockCardName))
			{
				Debug.LogWarningFormat( "UnlockNewCard fail, unlockData[{0}] is still unlocked", unlockCardName );
				return false;
			}
			unlockList.Add(unlockCardName);
			return true;
		}

		/// <summary>
		/// RemoveAll drops every occurrence of each listed name, duplicates included.
		/// </summary>
		private void RemoveFromList(List<string> list, List<string> toRemoves)
		{
			if ( list == null )
			{
				return;
			}
			if ( toRemoves == null )
			{
				return;
			}
			var count = list.RemoveAll( (o) => toRemoves.Contains( o ) );
			Debug.Log( "RemoveFromList, remove count: " + count );
		}

		public List<CardData> GetUnlockedCards( CardDatabase cardDB )
		{
			var unlockList = new List<CardData>();
			// Created only when the first missing name is found, so when every name resolves
			// RemoveFromList gets null and returns at once.
			List<string> notFindNames = null;
			foreach ( var unlockName in unlockedCards )
			{
				var cardData = cardDB.GetCardData( unlockName );
				if (cardData == null)
				{
					if ( notFindNames == null )
					{
						notFindNames = new List<string>();
					}
					notFindNames.Add( unlockName );
					Debug.LogWarningFormat( "GetUnlockedCards fail, key[{0}] is no find any data", unlockName );
					continue;
				}
				unlockList.Add( cardData );
			}

			// Runs after the loop, because the list cannot be changed while foreach is enumerating
			// it.
			RemoveFromList( unlockedCards, notFindNames );
			return unlockList;
		}

		public List<CardData> GetUnlockedItems( ItemDatabase itemDB )
		{
			return GetUnlockedFromItemDB( unlockedItems, itemDB );
		}
		public List<CardData> GetUnlockedTrinkets(ItemDatabase itemDB)
		{
			return GetUnlockedFromItemDB(unlockedTrinkets, itemDB);
		}

		/// <summary>
		/// Applies the same resolve-and-prune steps as GetUnlockedCards to whichever list is passed
		/// in, so it edits unlockedItems or unlockedTrinkets directly.
		/// </summary>
		private List<CardData> GetUnlockedFromItemDB( List<string> srcList, ItemDatabase itemDB )
		{
			var unlockList = new List<CardData>();
			List<string> notFindNames = null;
			foreach ( var unlockName in srcList )
			{
				var itemData = itemDB.GetData( unlockName );
				if ( itemData == null )
				{
					if ( notFindNames == null )
					{
						notFindNames = new List<string>();
					}
					notFindNames.Add( unlockName );
					Debug.LogWarningFormat( "GetUnlockedFromItemDB fail, key[{0}] is no find any data", unlockName );
					continue;
				}
				unlockList.Add( itemData );
			}

			RemoveFromList( srcList, notFindNames );
			return unlockList;
		}

		/// <summary>
		/// Unlocks every card and item marked _isLock, each through UnlockCard, so ones already
		/// unlocked only log a warning and return false.
		/// </summary>
		public void DebugUnlockAll( CardDatabase cardDB, ItemDatabase itemDB)
		{
			foreach( var cardData in cardDB.GetAllDatas())
			{
				if ( cardData._isLock )
				{
					UnlockCard( cardData );
				}
			}

			foreach ( var itemData in itemDB.GetAllDatas() )
			{
				if ( itemData._isLock )
				{
					UnlockCard( itemData );
				}
			}
		} 
	}
}
