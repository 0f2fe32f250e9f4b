/*
 * Shows a tile marker sprite on one of two renderers. The sprite is picked from an atlas by the
 * name of the TileFlagType value.
 */
using UnityEngine;
using UnityEngine.U2D;

namespace Survivor
{
    public class SymbolTileType : MonoBehaviour
    {
        [SerializeField]
        SpriteAtlas spriteAtlas;

        [SerializeField]
        SpriteRenderer generalView;

        [SerializeField]
        SpriteRenderer autoShineView;

        public void SetView(TileFlagType flagType)
        {
            Sprite sprite = spriteAtlas.GetSprite(flagType.ToString());

            // Both views are hidden first, so at most one is visible afterwards. The shining view
            // serves TileAction, TileAttack and TileSelf, the general view serves the two range
            // types, and any other value shows neither.
            generalView.enabled = false;
            autoShineView.enabled = false;
            switch (flagType)
            {
                case TileFlagType.TileAction:
                case TileFlagType.TileAttack:
                case TileFlagType.TileSelf:

                    autoShineView.enabled = true;
                    autoShineView.sprite = sprite;
                    break;

                case TileFlagType.TileActionRange:
                case TileFlagType.TileAttackRange:
                    generalView.enabled = true;
                    generalView.sprite = sprite;
                    break;
            }
        }

        public void SetColor(Color color)
        {
            generalView.color = color;
            autoShineView.color = color;
        }
    }
}
