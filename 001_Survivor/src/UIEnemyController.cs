/*
 * Shows the enemy collection screen. PlayCollectionEnemy filters the database's collection list
 * into everything the screen lists and the subset the player has seen, builds a title with a
 * seen/total count, and hands them to PlayProcess. PlayProcess creates the view once, refills its
 * items, switches audio to the UI snapshot and fades in, then waits each frame until the exit
 * handler clears isPlaying, and finally restores audio and hides the view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DrabeVan;
using DG.Tweening;
using TMPro;
using UnityEngine.Events;

namespace Survivor
{
    public class UIEnemyController : MonoBehaviour
    {
        [SerializeField] private GameObject viewPrefab;
        [SerializeField] private EnemyDatabase enemyDB;
        private UIEnemyView view;
        private AudioController audioCtrl;

        private bool isPlaying;

        public void Init()
        {
            audioCtrl = MainController.instance.audioCtrl;
        }

        private void CreateView()
        {
            if (view != null)
                return;

            var go = Instantiate(viewPrefab, transform);
            view = go.GetComponent<UIEnemyView>();

            // The view calls OnExitClick to end the wait in PlayProcess.
            view.Init(OnExitClick);
        }

        private void OnExitClick(GameObject go, PointerEventData eventData)
        {
            isPlaying = false;
        }

        private void ShowCollection()
        {
            StartCoroutine(PlayCollectionEnemy());
        }
        public IEnumerator PlayCollectionEnemy()
        {
            var unlockedInfo = MainController.instance.unlockedInfo;

            var totalDatas = new List<EnemyData>();
            var unlockedDatas = new List<EnemyData>();

            var datas = enemyDB.GetDatasForCollection();
            foreach (var data in datas)
            {
                // Null entries and those flagged never to show are skipped outright.
                if (data == null)
                    continue;
                if (data.isNeverShowInUI)
                    continue;

                bool isHaveSeen = false;
                // Without unlock info every enemy counts as unseen.
                if (unlockedInfo != null)
                {
                    if (unlockedInfo.IsHaveSeen(data))
                    {
                        isHaveSeen = true;
                    }
                }

                // Enemies hidden before unlock are left out of both lists until seen, so they do
                // not raise the total count either.
                if (data.isHideBeforeUnlockedInUI)
                {
                    if (!isHaveSeen)
                    {
                        continue;
                    }
                }

                totalDatas.Add(data);
                if (isHaveSeen)
                {
                    unlockedDatas.Add(data);
                }
            }

            var title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_CollectionEnemy);
            // For example, 3 seen out of 10 listed gives the localized subtitle followed by "
            // 3/10".
            var subTitle = $"{StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIDeck_CollectionEnemySub)} {unlockedDatas.Count}/{totalDatas.Count}";
            yield return PlayProcess(title, subTitle, totalDatas, unlockedDatas);
        }
        private IEnumerator PlayProcess(string title, string subTitle, List<EnemyData> totalDatas, List<EnemyData> unlockedDatas)
        {
            CreateView();

            var optionInfo = MainController.instance.optionInfo;
            // Scroll sensitivity keeps the view's current value when no options are loaded.
            if (optionInfo != null)
            {
                view.SetScrollSensitivity(optionInfo.scrollSensitivity);
            }

            view.SetTitle(title, subTitle);

            // Old items are recycled first so reopening the screen does not stack entries.
            view.RecycleItems();
            view.CreateItems(totalDatas, unlockedDatas);


            // Saved so the earlier audio mix is restored after the screen closes.
            var lastSnapshot = audioCtrl.currentSnapshot;
            audioCtrl.TransitionToSnapshot(AudioSnapshot.UI, 0.5f);
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Enter);

            float duration = 0.5f;
            view.Show(duration, true);
            view.DisableInteractable();

            // Input stays disabled during the fade-in.
            yield return new WaitForSeconds(duration);

            view.EnableInteractable();

            isPlaying = true;
            // Exits when OnExitClick clears isPlaying; the coroutine then finishes without
            // returning a result.
            while (isPlaying)
            {
                yield return null;
            }

            audioCtrl.PlaySFX(GameSFX.UIGeneral_Exit);
            audioCtrl.TransitionToSnapshot(lastSnapshot, 0.5f);

            view.DisableInteractable();
            view.Hide(duration);
        }
    }
}
