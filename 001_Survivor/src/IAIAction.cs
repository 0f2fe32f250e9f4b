/*
 * Two interfaces for AI. The first lists the controllers an AI behaviour takes from outside, with
 * the difficulty level. The second lists the calls made on an AI to show, update and run the
 * action it prepares, and to react when hit.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// AI 行为控制器需要使用的组件接口
    /// </summary>
    public interface IAIBehaOutsideNeeded
    {
        VisualCommandInvoker visualCommandInvoker { get; }
        CharacterExecuteSystem executeSystem { get; }
        SymbolController symbolCtrl { get; }
        EffectController effectCtrl { get; }
        CameraController cameraCtrl { get; }
        ItemController itemCtrl { get; }
        TileController tileCtrl { get; }
        AudioController audioCtrl { get; }
        CharacterBaseController characterBaseCtrl { get; }
        CardController cardCtrl { get; }
        UIEffectController uiEffectCtrl { get; }
        int difficultyLv { get; }       // 难度等级
    }
    
    /// <summary>
    /// AI 控制器接口
    /// </summary>
    public interface IAIAction
    {
        /// <summary>
        /// Gets the DOTween Sequence of the hit as well as its info.
        /// </summary>
        void OnUnderAttack(CharacterUnderAttackInfo underAttInfo, Sequence seq);
        /// <summary>
        /// The list is passed by ref, so the AI can add to it or replace it.
        /// </summary>
        void FetchPrepareActionKeywordInfo(ref List<UIKeywordItemInfo> infos);
        void ShowPrepareAction();
        int GetPrepareDamageTo(CharacterBase dstChar);
        void ShowPrepareSymbols();
        void RecyclePrepareSymbols();
        void UpdatePrepareAction(AIUpdatePrepareActionStatus status);
        void SwapAttackDirect();
        CharacterExecuteResult ExecutePrepareAction();
    }
}
