/*
 * Gates combo display behind an on/off flag. InitOnGamePlay resets the view and leaves combos off,
 * and StartComboSystem turns them on. PlayCombo frees any combo item still showing before playing
 * the new number.
 */
using DG.Tweening;
using DrabeVan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UIComboController : MonoBehaviour
    {
        [SerializeField] public UIComboView view;
        private bool enableCombo = false;

        public void InitOnGamePlay()
        {
            view.Init();
            StopComboSystem();
        }
        
        public void StartComboSystem()
        {
            enableCombo = true;
        }
        
        public void StopComboSystem()
        {
            enableCombo = false;
            view.Hide();
            view.FreeAllComboItems();
        }
        
        public void PlayCombo(int currentComboNum)
        {
            // While stopped, combo numbers are dropped, not queued.
            if (!enableCombo) return;
            view.FreeAllComboItems();
            view.Show(currentComboNum);
        }
    }
}
