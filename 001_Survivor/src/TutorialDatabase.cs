/*
 * Looks up tutorial pages by their TutorialType name and lists them, either all of them in
 * database order or only the reviewable ones.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Every tutorial page, looked up by TutorialType name.
    /// </summary>
    [CreateAssetMenu]
    public class TutorialDatabase : ScriptableDatabase<TutorialData>
    {
        public TutorialData GetData(TutorialType tutorialType)
        {
            return this.GetData(tutorialType.ToString());
        }

        public List<TutorialData> GetAllDatas()
        {
            return new List<TutorialData>(this.datas);
        }

        public List<TutorialData> GetAllDatasForReview()
        {
            // Null entries are skipped here but kept by GetAllDatas.
            return this.datas.FindAll(o => o != null && o.isReviewable);
        }
    }
}
