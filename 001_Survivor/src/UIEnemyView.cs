/*
 * Shows every enemy in a scrolling list. CreateItems takes one pooled UIEnemyItem for each entry
 * in the full list and marks it unlocked when that entry also appears in the unlocked list.
 * RecycleItems hands every pooled item back. Init wires the exit panel's click, and the title and
 * scroll sensitivity are set separately.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DrabeVan;

namespace Survivor
{
    public class UIEnemyView : UIViewBase
    {
        [SerializeField]
        private GameObject exitPanel;
        [SerializeField]
        private ObjectPool objectPool;
        [SerializeField]
        private TextMeshProUGUI titleText;
        [SerializeField]
        private TextMeshProUGUI subtitleText;
        [SerializeField]
        public ScrollRect scrollRect;

        private readonly List<UIEnemyItem> usingItems = new List<UIEnemyItem>();

        public void Init(EventTriggerListener.PointerDelegate onExitClick) {
            EventTriggerListener.Get(exitPanel).onPointerClick = onExitClick;
        }

        public void RecycleItems() {
            objectPool.RecycleAllPoolObjects();
        }

        public void CreateItems(List<EnemyData> totalDatas, List<EnemyData> unlockedDatas) {
            foreach (EnemyData data in totalDatas) {
                // Contains uses EnemyData's equality, so an entry counts as unlocked only if the
                // same data is in the unlocked list; each check scans that whole list.
                bool isUnlocked = unlockedDatas.Contains(data);
                var item = objectPool.GetPoolObject<UIEnemyItem>();
                item.SetView(data, isUnlocked);

                // this item need to recycle when view close
                usingItems.Add(item);
            }
        }

        public void SetTitle(string title, string subTitle) {
            titleText.text = title;
            subtitleText.text = subTitle;
        }

        public void SetScrollSensitivity(float value) {
            scrollRect.scrollSensitivity = value;
        }
    }
}
