/*
 * Holds one row of event items, whose list order gives the column index the progress view uses.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Survivor
{
    public class UIGameProgressRowItem : MonoBehaviour
    {
        [SerializeField] public List<UIGameProgressEventItem> eventItems = new List<UIGameProgressEventItem>();
    }
}
