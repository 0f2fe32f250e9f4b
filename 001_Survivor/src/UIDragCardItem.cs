/*
 * Pairs the full-size and small card visuals shown while dragging.
 */
using UnityEngine;
using DG.Tweening;

namespace Survivor
{
    public class UIDragCardItem : MonoBehaviour
    {
        [SerializeField] public UICardItem cardItem;
        [SerializeField] public UISmallCard smallCard;
    }
}
