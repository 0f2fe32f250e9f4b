using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// One paged list of the challenge screen (decks or fights): a title, a page of selectable
    /// items and the page buttons.
    /// </summary>
    public class UIChallengeSelector : MonoBehaviour
    {
        [SerializeField] public TextMeshProUGUI title;
        [SerializeField] public List<UIChallengeSelectableItem> selectableItems = new List<UIChallengeSelectableItem>();
        [SerializeField] public UIButton lastPageBtn;
        [SerializeField] public UIButton nextPageBtn;
    }
}
