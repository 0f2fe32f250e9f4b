/*
 * Holds the difficulty picker's prefab references; selections is not serialized and is filled by
 * the controller when it instantiates the view, listing the options to highlight or dim.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class UIDifficultyView : UIViewBase
    {
        [SerializeField] public GameObject closePanel;
        [SerializeField] public TMPro.TextMeshProUGUI title;

        [SerializeField] public TMPro.TextMeshProUGUI desc;

        [SerializeField] public UIButton confirmBtn;

        [SerializeField] public UIDifficultItem rookieBtn;
        [SerializeField] public UIDifficultItem generalBtn;
        [SerializeField] public UIDifficultItem challengeBtn;

        [System.NonSerialized] public List<UIDifficultItem> selections = new List<UIDifficultItem>();
    }
}
