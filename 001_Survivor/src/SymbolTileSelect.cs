/*
 * Drives a tile selection marker. It moves the marker, passes the selection type to the animator
 * as the Type integer, and shows an arrow with its own animator only for the range types. SetColor
 * tints the marker and the arrow together.
 */
using System;
using UnityEngine;

namespace Survivor
{
    public class SymbolTileSelect : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer spriteRenderer;

        [SerializeField]
        Animator animator;

        #region 箭頭
        [SerializeField]
        SpriteRenderer arrowRenderer;

        [SerializeField]
        Animator arrowAnimator;
        #endregion

        public void SetPostion(Vector3 worldPos)
        {
            this.transform.position = worldPos;
        }

        public void SetType(SymbolTileSelectType type)
        {
            animator.SetInteger("Type", (int)type);

            // For a type not listed here, the arrow keeps its previous enabled state and
            // animation.
            switch (type)
            {
                case SymbolTileSelectType.SelectRange:
                case SymbolTileSelectType.SelectRangeTile:
                    arrowRenderer.enabled = true;
                    arrowAnimator.SetInteger("Type", (int)type);
                    break;

                case SymbolTileSelectType.Combine:
                case SymbolTileSelectType.CombineTile:
                    arrowRenderer.enabled = false;
                    break;
            }
        }


        public void SetColor(Color color)
        {
            spriteRenderer.color = color;
            arrowRenderer.color = color;
        }
    }
}
