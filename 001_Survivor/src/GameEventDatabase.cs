using System.Collections.Generic;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Every story event by asset name.
    /// </summary>
    [CreateAssetMenu]
    public class GameEventDatabase : ScriptableDatabase<GameEventData>
    {
        /// <summary>
        /// A random event for the stage that was not played yet in this run (loop events may come
        /// again) and has at least one choice the player can take now. Null when none is left.
        /// </summary>
        public GameEventData GetDataByHasAnySelectable(int indexOfStage, List<string> playedGameEvents, GamePlayController gamePlayCtrl)
        {
            GameEventUsingStage stageFlag = (GameEventUsingStage)(1 << indexOfStage);
            List<GameEventData> candidates = this.datas.FindAll(o =>
            {
                if (o == null)
                {
                    return false;
                }

                if (o.usingStage != GameEventUsingStage.All && (o.usingStage & stageFlag) == 0)
                {
                    return false;
                }

                if (!o.isLoop && playedGameEvents != null && playedGameEvents.Contains(o.name))
                {
                    return false;
                }

                if (o.selections == null)
                {
                    return false;
                }

                for (int i = 0; i < o.selections.Length; i++)
                {
                    if (o.CanInteractable(i, gamePlayCtrl))
                    {
                        return true;
                    }
                }

                return false;
            });

            if (candidates.Count <= 0)
            {
                return null;
            }

            return candidates.GetRandomOne();
        }
    }
}
