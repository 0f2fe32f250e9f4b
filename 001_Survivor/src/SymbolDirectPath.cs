/*
 * Draws one step of a path across hex directions on a single SpriteRenderer. ReCreaetDatas fills a
 * serialized list of SymbolDirectData with three kinds of entries: Start and End entries keyed by
 * one direction, and Link entries keyed by an ordered pair of directions. Each kind is built from
 * its own sprites and reuses a horizontal and a slash image through flipX and flipY.
 * SetSpriteStart, SetSpriteLink and SetSpriteEnd only look an entry up and copy its sprite and
 * flips to the renderer, so those calls find nothing until the table has been built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    public class SymbolDirectPath : MonoBehaviour
    {
        /// <summary>
        /// Offsets for the right-hand directions. GetOffset mirrors them for the left-hand
        /// directions by negating x, and the result is stored in each entry's spriteOffset.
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
        private Sprite linkHorizontal;

        [SerializeField]
        private Sprite linkSlash;

        [SerializeField]
        private Sprite linkH2S;

        [SerializeField]
        private Sprite linkS2S;

        [SerializeField]
        private Sprite endHorizontal;

        [SerializeField]
        private Sprite endSlash;

        [SerializeField]
        private List<SymbolDirectData> datas = new List<SymbolDirectData>();



        /// <summary>
        /// Rebuilds the whole table from scratch. Each builder returns early and adds nothing if
        /// any of its own sprites is missing. For example, a missing endSlash leaves the Start and
        /// Link entries in place, but every SetSpriteEnd call then fails and logs an error.
        /// </summary>
        private void ReCreaetDatas()
        {
            datas = new List<SymbolDirectData>();

            CreateStartDatas();
            CreateLinkDatas();
            CreateEndDatas();
        }

        private void CreateStartDatas()
        {
            if (startHorizontal == null)
                return;

            if (startSlash == null)
                return;

            // The horizontal sprite serves RIGHT as drawn and LEFT flipped on x. The slash sprite
            // is unflipped for BOTTOM_RIGHT and flipped on y for TOP_RIGHT, on x for BOTTOM_LEFT
            // and on both axes for TOP_LEFT.
            foreach (HexDirect dir in Enum.GetValues(typeof(HexDirect)))
            {
                //合併方向的圖片為橫向或左斜線
                Sprite sprite = null;
                bool flipX = false;
                bool flipY = false;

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

                SymbolDirectData data = new SymbolDirectData(dir, dir, SymbolDirectType.Start, sprite, flipX, flipY);
                data.SetOffset(GetOffset(dir));
                datas.Add(data);
            }
        }


        /// <summary>
        /// Right-hand directions return their offset unchanged, and left-hand ones return the same
        /// vector with x negated. For example, centerOffset (0.4, 0, 0) gives (0.4, 0, 0) for RIGHT
        /// and (-0.4, 0, 0) for LEFT. Any other value gets Vector3.zero.
        /// </summary>
        Vector3 GetOffset(HexDirect direct)
        {
            switch (direct)
            {
                case HexDirect.TOP_RIGHT:
                    return new Vector3(topOffset.x, topOffset.y, topOffset.z);
                case HexDirect.TOP_LEFT:
                    return new Vector3(-topOffset.x, topOffset.y, topOffset.z);
                case HexDirect.RIGHT:
                    return new Vector3(centerOffset.x, centerOffset.y, centerOffset.z);
                case HexDirect.LEFT:
                    return new Vector3(-centerOffset.x, centerOffset.y, centerOffset.z);
                case HexDirect.BOTTOM_RIGHT:
                    return new Vector3(bottomOffset.x, bottomOffset.y, bottomOffset.z);
                case HexDirect.BOTTOM_LEFT:
                    return new Vector3(-bottomOffset.x, bottomOffset.y, bottomOffset.z);
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Builds one Link entry for each supported ordered pair of different directions, and only
        /// when all four link sprites are assigned. Each fromDir lists exactly three toDir cases.
        /// Any other toDir hits a default branch whose continue acts on the inner foreach rather
        /// than the switch, so an unsupported pair such as TOP_RIGHT to RIGHT gets no entry.
        /// </summary>
        private void CreateLinkDatas()
        {
            if (linkH2S == null)
                return;

            if (linkS2S == null)
                return;

            if (linkHorizontal == null)
                return;

            if (linkSlash == null)
                return;

            foreach (HexDirect fromDir in Enum.GetValues(typeof(HexDirect)))
            {
                foreach (HexDirect toDir in Enum.GetValues(typeof(HexDirect)))
                {
                    // Pairs whose fromDir equals toDir are skipped, so a Link lookup for them
                    // always fails.
                    if (fromDir == toDir)
                    {
                        continue;
                    }

                    Sprite sprite = null;
                    bool flipX = false;
                    bool flipY = false;

                    // Every pair and its reverse get the same sprite and flips. For example, RIGHT
                    // to BOTTOM_LEFT and BOTTOM_LEFT to RIGHT both use linkH2S with flipX.
                    switch (fromDir)
                    {
                        case HexDirect.TOP_RIGHT:
                            switch (toDir)
                            {
                                // In these cases linkS2S and linkSlash are mirrored on x. Their
                                // unflipped forms serve BOTTOM_LEFT with TOP_LEFT (linkS2S) and
                                // BOTTOM_RIGHT with TOP_LEFT (linkSlash).
                                case HexDirect.BOTTOM_RIGHT:
                                    sprite = linkS2S;
                                    flipX = true;
                                    break;

                                case HexDirect.BOTTOM_LEFT:
                                    sprite = linkSlash;
                                    flipX = true;
                                    break;

                                // linkH2S is unflipped only for LEFT with BOTTOM_RIGHT. flipY
                                // gives LEFT with TOP_RIGHT, flipX gives RIGHT with BOTTOM_LEFT,
                                // and both flips give RIGHT with TOP_LEFT.
                                case HexDirect.LEFT:
                                    sprite = linkH2S;
                                    flipY = true;
                                    break;
                                default:
                                    //找不到
                                    continue;
                            }
                            break;
                        case HexDirect.RIGHT:
                            switch (toDir)
                            {
                                case HexDirect.BOTTOM_LEFT:
                                    sprite = linkH2S;
                                    flipX = true;
                                    break;

                                case HexDirect.LEFT:
                                    // RIGHT and LEFT use linkHorizontal without flips in either
                                    // order.
                                    sprite = linkHorizontal;
                                    break;

                                case HexDirect.TOP_LEFT:
                                    sprite = linkH2S;
                                    flipY = true;
                                    flipX = true;
                                    break;
                                default:
                                    //找不到
                                    continue;
                            }
                            break;
                        case HexDirect.BOTTOM_RIGHT:
                            switch (toDir)
                            {
                                case HexDirect.LEFT:
                                    sprite = linkH2S;
                                    break;

                                case HexDirect.TOP_RIGHT:
                                    sprite = linkS2S;
                                    flipX = true;
                                    break;

                                case HexDirect.TOP_LEFT:
                                    sprite = linkSlash;
                                    break;
                                default:
                                    //找不到
                                    continue;
                            }
                            break;
                        case HexDirect.BOTTOM_LEFT:
                            switch (toDir)
                            {
                                case HexDirect.TOP_RIGHT:
                                    sprite = linkSlash;
                                    flipX = true;
                                    break;

                                case HexDirect.RIGHT:
                                    sprite = linkH2S;
                                    flipX = true;
                                    break;

                                case HexDirect.TOP_LEFT:
                                    sprite = linkS2S;
                                    break;
                                default:
                                    //找不到
                                    continue;
                            }
                            break;
                        case HexDirect.LEFT:
                            switch (toDir)
                            {
                                case HexDirect.TOP_RIGHT:
                                    sprite = linkH2S;
                                    flipY = true;
                                    break;

                                case HexDirect.RIGHT:
                                    sprite = linkHorizontal;
                                    break;

                                case HexDirect.BOTTOM_RIGHT:
                                    sprite = linkH2S;
                                    break;

                                default:
                                    //找不到
                                    continue;
                            }
                            break;
                        case HexDirect.TOP_LEFT:
                            switch (toDir)
                            {
                                case HexDirect.RIGHT:
                                    sprite = linkH2S;
                                    flipY = true;
                                    flipX = true;
                                    break;

                                case HexDirect.BOTTOM_RIGHT:
                                    sprite = linkSlash;
                                    break;

                                case HexDirect.BOTTOM_LEFT:
                                    sprite = linkS2S;
                                    break;
                                default:
                                    //找不到
                                    continue;
                            }
                            break;
                    }

                    // The entry is keyed by the ordered pair and takes its offset from toDir, so a
                    // pair and its reverse differ only in that offset.
                    SymbolDirectData data = new SymbolDirectData(fromDir, toDir, SymbolDirectType.Link, sprite, flipX, flipY);
                    data.SetOffset(GetOffset(toDir));
                    datas.Add(data);
                }
            }
        }

        /// <summary>
        /// Unlike the start entries, the unflipped horizontal sprite serves LEFT and the unflipped
        /// slash serves TOP_LEFT. RIGHT and TOP_RIGHT flip on x, BOTTOM_LEFT flips on y and
        /// BOTTOM_RIGHT flips on both axes.
        /// </summary>
        private void CreateEndDatas()
        {
            if (endHorizontal == null)
                return;

            if (endSlash == null)
                return;

            foreach (HexDirect dir in Enum.GetValues(typeof(HexDirect)))
            {
                //合併方向的圖片為橫向或左斜線
                Sprite sprite = null;
                bool flipX = false;
                bool flipY = false;

                if (dir == HexDirect.RIGHT || dir == HexDirect.LEFT)
                {
                    sprite = endHorizontal;
                }
                else
                {
                    sprite = endSlash;
                }

                switch (dir)
                {
                    case HexDirect.TOP_RIGHT:
                        flipX = true;
                        break;
                    case HexDirect.RIGHT:
                        flipX = true;
                        break;
                    case HexDirect.BOTTOM_RIGHT:
                        flipX = true;
                        flipY = true;
                        break;
                    case HexDirect.BOTTOM_LEFT:
                        flipY = true;
                        break;
                    // LEFT and TOP_LEFT are listed with no flips, so they use the end sprites as
                    // drawn.
                    case HexDirect.LEFT:
                        break;
                    case HexDirect.TOP_LEFT:
                        break;
                }

                SymbolDirectData data = new SymbolDirectData(dir, dir, SymbolDirectType.End, sprite, flipX, flipY);
                data.SetOffset(GetOffset(dir));
                datas.Add(data);
            }
        }


        public void SetColor(Color color)
        {
            sprite.color = color;
        }

        /// <summary>
        /// Start and End lookups use the same direction for both keys, matching how those entries
        /// were built.
        /// </summary>
        public void SetSpriteStart(HexDirect toDir)
        {
            SetSprite(toDir, toDir, SymbolDirectType.Start);
        }

        public void SetSpriteEnd(HexDirect fromDir)
        {
            SetSprite(fromDir, fromDir, SymbolDirectType.End);
        }

        /// <summary>
        /// fromDir and toDir must be one of the ordered pairs built by CreateLinkDatas. Any other
        /// pair, including two equal directions, only logs an error.
        /// </summary>
        public void SetSpriteLink(HexDirect fromDir, HexDirect toDir)
        {
            SetSprite(fromDir, toDir, SymbolDirectType.Link);
        }


        private void SetSprite(HexDirect fromDir, HexDirect toDir, SymbolDirectType directType)
        {
            // Find returns the first entry that matches all three keys.
            SymbolDirectData find = datas.Find(obj =>
            {
                return obj.fromDir == fromDir && obj.toDir == toDir && obj.directType == directType;
            });

            // On a miss the renderer keeps whatever sprite and flips it showed before.
            if (find == null)
            {
                Debug.LogErrorFormat("[SymbolDirectPath] SetPrite fail: fromDir[{0}] toDir[{1}], type[{2}]", fromDir.ToString(), toDir.ToString(), directType.ToString());
                return;
            }

            sprite.flipX = find.flipX;
            sprite.flipY = find.flipY;
            sprite.sprite = find.sprite;
        }
    }
}
