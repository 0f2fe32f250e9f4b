/*
 * Hosts combo numbers drawn from an object pool under one shared canvas group. Show fades the
 * group in when needed and plays a pooled item with the number. FreeAllComboItems fades out every
 * active item, and Hide fades the whole group.
 */
using DG.Tweening;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    public class UIComboView : MonoBehaviour
    {
        [SerializeField] private CanvasGroup rootCanvasGroup;
        [SerializeField] private ObjectPool comboNumPool;
     
        public void Init()
        {
            rootCanvasGroup.alpha = 0;
        }
        
        public void Show(int num)
        {
            // Avoids starting another fade-in when the group is already at full alpha.
            if (!Mathf.Approximately(rootCanvasGroup.alpha, 1))
            {
                rootCanvasGroup.DOFade(1, 0.1f).SetUpdate(true);
            }
            var item = comboNumPool.GetPoolObject<UIComboNumberItem>();
            // If the pool returns nothing, this number is not shown.
            if (item == null) return;
            item.Play(num);
        }
        
        public void Hide()
        {
            rootCanvasGroup.DOFade(0, 0.25f).SetUpdate(true);
        }

        public void FreeAllComboItems()
        {
            foreach (GameObject poolObj in comboNumPool)
            {
                // Inactive pool objects are already freed, and objects without a UIComboNumberItem
                // are skipped.
                if (!poolObj.activeSelf) continue;
                var item = poolObj.GetComponent<UIComboNumberItem>();
                if (item == null) continue;
                item.Free();
            }
        }
    }
}
