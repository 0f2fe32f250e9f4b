/*
 * Shows a single start-direction marker on a SpriteRenderer. A serialized table of
 * SymbolDirectData holds, for each HexDirect value, which of two sprites to use, how to flip it
 * and where to place it. ReCreaetDatas rebuilds that table, and SetSprite later looks an entry up
 * by direction and copies it onto the renderer. Only the Start type is built here, so there is at
 * most one entry per direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class SymbolDirect : MonoBehaviour
    {
        /// <summary>
        /// Offsets are given for the right-hand directions. The left-hand directions reuse them
        /// with x negated, which places the marker symmetrically.
        /// </summary>
        public Vector3 topOffset = Vector3.zero;
        public Vector3 centerOffset = Vector3.zero;
        public Vector3 bottomOffset = Vector3.zero;


        [SerializeField]
        private SpriteRenderer sprite;

        [SerializeField]
        private Sprite startHorizontal;

        [SerializeField]
        private Sprite startSlash;

        [SerializeField]
        private List<SymbolDirectData> datas = new List<SymbolDirectData>();



        /// <summary>
        /// The list is replaced before it is filled, so running this again leaves no duplicate or
        /// stale entries. If either start sprite is missing the table stays empty, and every
        /// SetSprite call then logs an error.
        /// </summary>
        private void ReCreaetDatas()
        {
            datas = new List<SymbolDirectData>();

            CreateStartDatas();
        }

        private void CreateStartDatas()
        {
            if (startHorizontal == null)
                return;

            if (startSlash == null)
                return;

            foreach (HexDirect dir in Enum.GetValues(typeof(HexDirect)))
            {
                //合併方向的圖片為橫向或左斜線
                Sprite sprite = null;
                bool flipX = false;
                bool flipY = false;
                Vector3 offset = Vector3.zero;

                // RIGHT and LEFT share the horizontal sprite and every other direction uses the
                // slash sprite. The switch below mirrors them: by x for LEFT and BOTTOM_LEFT, by y
                // for TOP_RIGHT and on both axes for TOP_LEFT, while RIGHT and BOTTOM_RIGHT are
                // left as drawn.
                if (dir == HexDirect.RIGHT || dir == HexDirect.LEFT)
                {
                    sprite = startHorizontal;
                }
                else
                {
                    sprite = startSlash;
                }

                switch (dir)
                {
                    case HexDirect.TOP_RIGHT:
                        flipY = true;
                        break;
                    case HexDirect.BOTTOM_LEFT:
                        flipX = true;
                        break;
                    case HexDirect.LEFT:
                        flipX = true;
                        break;
                    case HexDirect.TOP_LEFT:
                        flipX = true;
                        flipY = true;
                        break;
                }

                // Example: with topOffset (0.3, 0.2, 0), TOP_RIGHT gets (0.3, 0.2, 0) and TOP_LEFT
                // gets (-0.3, 0.2, 0). A value not listed here keeps Vector3.zero.
                switch (dir)
                {
                    case HexDirect.TOP_RIGHT:
                        offset = new Vector3(topOffset.x, topOffset.y, topOffset.z);
                        break;
                    case HexDirect.TOP_LEFT:
                        offset = new Vector3(-topOffset.x, topOffset.y, topOffset.z);
                        break;
                    case HexDirect.RIGHT:
                        offset = new Vector3(centerOffset.x, centerOffset.y, centerOffset.z);
                        break;
                    case HexDirect.LEFT:
                        offset = new Vector3(-centerOffset.x, centerOffset.y, centerOffset.z);
                        break;
                    case HexDirect.BOTTOM_RIGHT:
                        offset = new Vector3(bottomOffset.x, bottomOffset.y, bottomOffset.z);
                        break;
                    case HexDirect.BOTTOM_LEFT:
                        offset = new Vector3(-bottomOffset.x, bottomOffset.y, bottomOffset.z);
                        break;
                }

                SymbolDirectData data = new SymbolDirectData(dir, dir, SymbolDirectType.Start, sprite, flipX, flipY);
                data.SetOffset(offset);
                datas.Add(data);
            }
        }


        public void SetColor(Color color)
        {
            sprite.color = color;
        }

        public void SetSprite(HexDirect toDir)
        {
            SetSprite(toDir, toDir, SymbolDirectType.Start);
        }


        private void SetSprite(HexDirect fromDir, HexDirect toDir, SymbolDirectType directType)
        {
            // The match needs all three keys. Find returns the first match, so only the first of
            // any duplicate entries is ever used.
            SymbolDirectData find = datas.Find(obj =>
            {
                return obj.fromDir == fromDir && obj.toDir == toDir && obj.directType == directType;
            });

            // On a miss the renderer keeps its previous sprite, flips and position.
            if (find == null)
            {
                Debug.LogErrorFormat("[SymbolDirectPath] SetPrite fail: fromDir[{0}] toDir[{1}], type[{2}]", fromDir.ToString(), toDir.ToString(), directType.ToString());
                return;
            }

            sprite.flipX = find.flipX;
            sprite.flipY = find.flipY;
            sprite.sprite = find.sprite;
            sprite.transform.localPosition = find.spriteOffset;
        }
    }
}
