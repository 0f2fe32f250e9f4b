/*
 * Places a card's sprite on a tile and animates it arriving there. Init sets the card, sprite,
 * tile and position, and Free detaches the item from its tile. PlayThrow shows the sprite on the
 * Effect sorting layer and jumps it from a source point to the item's own position, and HideView
 * does nothing until that jump ends. Outlines are switched through a material property block.
 */
using UnityEngine;
using DG.Tweening;

namespace Survivor
{
    public class ItemBase : MonoBehaviour
    {
        [SerializeField] public SpriteRenderer itemView;
        public TileUnit locationTile;
        public Card card;
        /// <summary>
        /// True only from PlayThrow until its tween completes, so a thrown item stays visible in
        /// flight even if HideView is called.
        /// </summary>
        private bool isThrowingFromAudience;

        public void Init(TileUnit tile, Card card)
        {
            this.card = card;
            gameObject.name = card.title;

            itemView.sprite = card.data.cardImage;
            locationTile = tile;
            transform.position = locationTile.transform.position;

            isThrowingFromAudience = false;
            HideOutline();
        }

        public void Free()
        {
            card = null;
            isThrowingFromAudience = false;

            // Free can run on an item that was never placed, so a null tile skips the RemoveItem
            // call.
            if (locationTile == null)
                return;

            locationTile.RemoveItem(this);
            locationTile = null;
        }

        public void ShowView()
        {
            itemView.enabled = true;
        }

        public void HideView()
        {
            if (isThrowingFromAudience)
                return;
            
            itemView.enabled = false;
        }

        public void PlayThrow(Vector3 srcPos, float jumpPower, float duration, EffectController effectCtrl)
        {
            isThrowingFromAudience = true;
            ShowView();

            itemView.sortingLayerID = SortingLayer.NameToID(GameSortingLayers.Effect);
            itemView.transform.position = srcPos;

            // The jump ends at the sprite's local origin, and on completion the tile refreshes its
            // item view and the sorting layer returns to Item.
            itemView.transform.DOLocalJump(Vector3.zero, jumpPower, 1, duration, false)
                   .SetEase(Ease.Linear)
                   .OnComplete( () => { isThrowingFromAudience = false; locationTile?.UpdateItemView(); itemView.sortingLayerID = SortingLayer.NameToID(GameSortingLayers.Item); });

            var dstPos = this.transform.position;
            effectCtrl.GetShadowEffect().PlayMove(ShadowType.ItemShadow, effectCtrl, srcPos, dstPos, duration);
        }

        public void ShowOutline()
        {
            SetOutlineVisible(itemView, true);
        }

        public void HideOutline()
        {
            SetOutlineVisible(itemView, false);
        }

        private void SetOutlineVisible(SpriteRenderer spriteRender, bool isShow)
        {
            // Reading the block first keeps the renderer's other per-renderer properties, so only
            // _Outline changes, to 1 for shown and 0 for hidden.
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            spriteRender.GetPropertyBlock(block);
            block.SetInt("_Outline", (isShow ? 1 : 0));
            spriteRender.SetPropertyBlock(block);
        }
    }
}
