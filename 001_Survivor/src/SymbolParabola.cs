/*
 * Shows a start or end sprite on one SpriteRenderer, oriented toward a hex direction.
 * ReCreaetDatas fills a serialized table with a Start and an End entry for each HexDirect value,
 * and each entry holds the sprite, a horizontal flip and a local offset. SetSprite finds the entry
 * for a direction and type and applies all three to the renderer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class SymbolParabola : MonoBehaviour
    {
        public Vector3 topOffset = Vector3.zero;
        public Vector3 centerOffset = Vector3.zero;
        public Vector3 bottomOffset = Vector3.zero;


        [SerializeField]
        private SpriteRenderer sprite;

        [SerializeField]
        private Sprite startSprite;

        [SerializeField]
        private Sprite endSprite;

        [SerializeField]
        private List<SymbolDirectData> datas = new List<SymbolDirectData>();



        /// <summary>
        /// Rebuilds from an empty list, so repeated runs do not duplicate entries. There is no null
        /// check on the two sprites, so an unassigned sprite still yields entries, and applying one
        /// of them clears the renderer's sprite.
        /// </summary>
        private void ReCreaetDatas()
        {
            datas = new List<SymbolDirectData>();
            CreateDatas(startSprite, SymbolDirectType.Start);
            CreateDatas(endSprite, SymbolDirectType.End);
        }

        private void CreateDatas(Sprite useSprite, SymbolDirectType symbolDirect)
        {
            foreach (HexDirect dir in Enum.GetValues(typeof(HexDirect)))
            {
                bool flipX = false;
                bool flipY = false;
                Vector3 offset = Vector3.zero;

                // Only the left-hand directions flip, and only on x, with their offset mirrored.
                // For example, bottomOffset (0.2, -0.1, 0) gives BOTTOM_RIGHT (0.2, -0.1, 0)
                // unflipped and BOTTOM_LEFT (-0.2, -0.1, 0) with flipX. flipY stays false for
                // every entry.
                switch (dir)
                {
                    case HexDirect.TOP_RIGHT:
                        offset = new Vector3(topOffset.x, topOffset.y, topOffset.z);
                        break;
                    case HexDirect.TOP_LEFT:
                        flipX = true;
                        offset = new Vector3(-topOffset.x, topOffset.y, topOffset.z);
                        break;
                    case HexDirect.RIGHT:
                        offset = new Vector3(centerOffset.x, centerOffset.y, centerOffset.z);
                        break;
                    case HexDirect.LEFT:
                        flipX = true;
                        offset = new Vector3(-centerOffset.x, centerOffset.y, centerOffset.z);
                        break;
                    case HexDirect.BOTTOM_RIGHT:
                        offset = new Vector3(bottomOffset.x, bottomOffset.y, bottomOffset.z);
                        break;
                    case HexDirect.BOTTOM_LEFT:
                        flipX = true;
                        offset = new Vector3(-bottomOffset.x, bottomOffset.y, bottomOffset.z);
                        break;
                }

                SymbolDirectData data = new SymbolDirectData(dir, dir, symbolDirect, useSprite, flipX, flipY);
                data.SetOffset(offset);
                datas.Add(data);
            }
        }


        public void SetColor(Color color)
        {
            sprite.color = color;
        }

        /// <summary>
        /// directType should be Start or End. No Link entries are built here, so a Link request
        /// only logs an error and leaves the renderer unchanged.
        /// </summary>
        public void SetSprite(HexDirect toDir, SymbolDirectType directType)
        {
            SetSprite(toDir, toDir, directType);
        }


        private void SetSprite(HexDirect fromDir, HexDirect toDir, SymbolDirectType directType)
        {
            SymbolDirectData find = datas.Find(obj =>
            {
                return obj.fromDir == fromDir && obj.toDir == toDir && obj.directType == directType;
            });

            if (find == null)
            {
                Debug.LogErrorFormat("[SymbolDirectPath] SetPrite fail: fromDir[{0}] toDir[{1}], type[{2}]", fromDir.ToString(), toDir.ToString(), directType.ToString());
                return;
            }

            sprite.flipX = find.flipX;
            sprite.flipY = find.flipY;
            sprite.sprite = find.sprite;
            // The offset moves the renderer's own transform relative to its parent.
            sprite.transform.localPosition = find.spriteOffset;
        }
    }
}
