/*
 * One item of a totals display: SetInfo fills it and returns a Vector2, SetWidth fits it, and both
 * enter animations are coroutines that take another IEnumerator.
 */
using System.Collections;
using UnityEngine;

namespace Survivor
{
    public interface IUITotalItem
    {
        Transform        transform  { get; }
        UITotalItemInfo  info       { get; }
        
        void Hide();
        void HideReward();
        IEnumerator PlayEnter(float duration, IEnumerator enumerator);
        IEnumerator PlayRewardEnter(float duration, System.Action<int> onPlayAddCoinEffect, IEnumerator enumerator);
        void SetWidth(float maxWidth);
        Vector2 SetInfo(UITotalItemInfo info);
    }
}
