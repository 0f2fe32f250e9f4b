/*
 * Cutscene view that shows a cut's image and one description line at a time. Clicks on the
 * background image go to the controller's callback.
 */
using System;
using DrabeVan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UICutsceneView : UIViewBase
    {
        [SerializeField] private Image bg, img;
        [SerializeField] private TextMeshProUGUI descText;
        
        
        public void Init(EventTriggerListener.PointerDelegate onNextClick)
        {
            EventTriggerListener.Get(bg.gameObject).onPointerClick = onNextClick;
        }

        public void SetImage(CutsceneCutData cut)
        {
            img.sprite = cut.image;
        }

        public bool SetDesc(CutsceneCutData cut, int descIdx)
        {
            // An index outside the list returns false and leaves the old text in place; the
            // controller takes that as the end of the cut.
            if (descIdx < 0 || descIdx >= cut.descriptions.Count) return false;
            descText.text = cut.descriptions[descIdx];
            return true;
        }
    }
}
