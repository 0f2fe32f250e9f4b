/*
 * Places and clears the board's visual markers: tile highlights, enemy attack and move areas, path
 * arrows, direction arrows, numbers, floating texts, stars, jump arcs and trap-hit marks. Each
 * marker kind comes from its own serialized ObjectPool. Show methods take an object, position and
 * style it, and often return its GameObject so that single marker can be recycled later.
 * RecycleAll methods clear a whole pool. Floating action texts go through DoShowActionText, which
 * bumps the character's add or sub counter and plays an effect. PlayActionTextsProcess runs a list
 * of them as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DrabeVan;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using Survivor;

namespace Survivor
{
    public class SymbolController : MonoBehaviour
    {
        /// <summary>
        /// Each pool below holds one kind of marker prefab, and a marker must be returned through
        /// the same pool it was taken from.
        /// </summary>
        [SerializeField]
        ObjectPool tileTypePool;

        [SerializeField]
        ObjectPool tileSelectPool;

        [SerializeField]
        ObjectPool enemyPreparePool;

        [SerializeField]
        ObjectPool enemyMovePool;

        [SerializeField]
        ObjectPool numberPool;

        [SerializeField]
        ObjectPool movePathPool;

        [SerializeField]
        ObjectPool chargePathPool;

        [SerializeField]
        ObjectPool playerDirectPool;

        [SerializeField]
        ObjectPool prepareDirectPool;

        [SerializeField]
        ObjectPool pushPool;

        [SerializeField]
        ObjectPool meleeDirectPool;

        [SerializeField]
        ObjectPool strugglingPool;

        [SerializeField]
        ObjectPool actionTextPool;

        [SerializeField]
        ObjectPool staticTextPool;

        [SerializeField]
        ObjectPool swapPool;

        [SerializeField]
        ObjectPool starPool;

        [SerializeField]
        ObjectPool parabolaPool;

        [SerializeField]
        ObjectPool playerParabolaPool;

        [SerializeField]
        ObjectPool trapHitPool;

        /// <summary>
        /// Set only by Init. DoShowActionText uses effectCtrl and PlayActionTextsProcess uses
        /// audioCtrl, so calling them before Init would dereference null fields.
        /// </summary>
        private CameraController cameraCtrl;
        private EffectController effectCtrl;
        private AudioController audioCtrl;

        public void Init(CameraController cameraCtrl, EffectController effectCtrl, AudioController audioCtrl)
        {
            this.cameraCtrl = cameraCtrl;
            this.effectCtrl = effectCtrl;
            this.audioCtrl = audioCtrl;
        }

        //显示单独的颜色种类Tile
        public GameObject ShowTileType(Vector3 worldPos, TileFlagType flagType, Color color)
        {
            // Type icon and tint are applied before the object is placed and activated. Markers of
            // this kind are returned only through RecycleAllTileType.
            SymbolTileType tmpObj = tileTypePool.GetPoolObject<SymbolTileType>();
            tmpObj.SetView(flagType);
            tmpObj.SetColor(color);
            GameObject go = tmpObj.gameObject;
            go.transform.position = worldPos;
            go.SetActive(true);

            return go;
        }

        public void RecycleAllTileType()
        {
            tileTypePool.RecycleAllPoolObjects();
        }

        //显示地面block
        public GameObject ShowSelectTile(Vector3 worldPos, SymbolTileSelectType type)
        {
            // Overload that tints the selection white.
            return ShowSelectTile(worldPos, type, Color.white);
        }

        public GameObject ShowSelectTile(Vector3 worldPos, SymbolTileSelectType type, Color color)
        {
            // The returned GameObject is what RecycleSelectTile expects when removing one
            // selection while the rest stay.
            SymbolTileSelect tmpObj = tileSelectPool.GetPoolObject<SymbolTileSelect>();
            tmpObj.SetPostion(worldPos);
            tmpObj.SetType(type);
            tmpObj.SetColor(color);

            tmpObj.gameObject.SetActive(true);
            return tmpObj.gameObject;
        }

        public void RecycleAllSelectTile()
        {
            tileSelectPool.RecycleAllPoolObjects();
        }

        public void RecycleSelectTile(GameObject obj)
        {
            tileSelectPool.RecyclePoolObject(obj);
        }

        //显示敌人的AttackArea
        public GameObject ShowEnemyPrepareAtt(Vector3 worldPos)
        {
            // The returned object can be passed to RecycleEnemyPrepareAtt to clear one attack
            // marker and keep the others.
            GameObject go = enemyPreparePool.GetPoolObject();
            go.transform.position = worldPos;
            go.SetActive(true);
            return go;
        }

        public void RecycleAllEnemyPrepareAtt()
        {
            enemyPreparePool.RecycleAllPoolObjects();
        }

        public void RecycleEnemyPrepareAtt(GameObject obj)
        {
            enemyPreparePool.RecyclePoolObject(obj);
        }

        //显示敌人的移动区域
        public void ShowEnemyMoveTile(Vector3 worldPos)
        {
            // Nothing is returned, so move tiles are only cleared together by
            // RecycleAllEnemyMoveTiles.
            GameObject go = enemyMovePool.GetPoolObject();
            go.transform.position = worldPos;
            go.SetActive(true);
        }

        public void RecycleAllEnemyMoveTiles()
        {
            enemyMovePool.RecycleAllPoolObjects();
        }

        //显示行动路径Tile的标记Sprite
        public void ShowMovePath(List<TileUnit> path)
        {
            // Every arrow piece is oriented from a neighbouring tile, so a path needs at least two
            // tiles. A null or one-tile path draws nothing.
            if(path == null || path.Count < 2)
            {
                Debug.Log("[ShowMovePathSymbols] fail, path.Count < 2");
                return;
            }

            // For path A,B,C: A gets a Start piece pointing toward B, B gets a Link from its side
            // facing A to its side facing C, and C gets an End piece facing back toward B.
            for(int i = 0;i < path.Count;++i)
            {
                TileUnit curTile = path[i];
                // The first tile uses only the direction toward the second tile.
                if(i == 0)
                {
                    int nextIndex = i + 1;
                    if(nextIndex >= path.Count) return;
                    TileUnit nextTile = path[nextIndex];
                    HexDirect? curToNextDirect = curTile.GetNeighborTileDirect(nextTile);
                    // If two consecutive tiles are not neighbours, the whole method returns here,
                    // and the pieces already drawn for earlier tiles stay on the board.
                    if(curToNextDirect == null) return;
                    HexDirect toDir = curToNextDirect.Value;
                    ShowMovePath(curTile.transform.position, toDir, toDir, SymbolDirectType.Start);
                }
                else if(i == path.Count - 1)
                {
                    // The last tile's direction points from it back to the previous tile, not
                    // along the direction of travel.
                    int prevIndex = i - 1;
                    if(prevIndex < 0) return;
                    TileUnit prevTile = path[prevIndex];
                    HexDirect? curToPrevDirect = curTile.GetNeighborTileDirect(prevTile);
                    if(curToPrevDirect == null) return;
                    HexDirect fromDir = curToPrevDirect.Value;
                    ShowMovePath(curTile.transform.position, fromDir, fromDir, SymbolDirectType.End);
                }
                else
                {
                    // Middle tiles need both neighbours: toDir points to the next tile and fromDir
                    // points back to the previous one, and each can stop the drawing if the tiles
                    // are not adjacent.
                    int nextIndex = i + 1;
                    if(nextIndex >= path.Count) return;
                    TileUnit nextTile = path[nextIndex];
                    HexDirect? curToNextDirect = curTile.GetNeighborTileDirect(nextTile);
                    if(curToNextDirect == null) return;
                    HexDirect toDir = curToNextDirect.Value;

                    int prevIndex = i - 1;
                    if(prevIndex < 0) return;
                    TileUnit prevTile = path[prevIndex];
                    HexDirect? curToPrevDirect = curTile.GetNeighborTileDirect(prevTile);
                    if(curToPrevDirect == null) return;
                    HexDirect fromDir = curToPrevDirect.Value;

                    ShowMovePath(curTile.transform.position, fromDir, toDir, SymbolDirectType.Link);
                }
            }
        }

        private void ShowMovePath(Vector3 worldPos, HexDirect fromDir, HexDirect toDir, SymbolDirectType directType)
        {
            // Each call takes a fresh pooled piece, so drawing a path again without
            // HideAllMovePath stacks a second set of pieces.
            SymbolDirectPath tmpSprite = movePathPool.GetPoolObject<SymbolDirectPath>();
            
            tmpSprite.transform.position = worldPos;
            // Start reads only toDir and End reads only fromDir. ShowMovePath passes the same
            // value in both arguments for those cases.
            switch(directType)
            {
                case SymbolDirectType.Start:
                    tmpSprite.SetSpriteStart(toDir);
                    break;
                case SymbolDirectType.Link:
                    tmpSprite.SetSpriteLink(fromDir, toDir);
                    break;
                case SymbolDirectType.End:
                    tmpSprite.SetSpriteEnd(fromDir);
                    break;
            }
        }

        public void HideAllMovePath()
        {
            movePathPool.RecycleAllPoolObjects();
        }

        /// <summary>
        /// Shared by the player, enemy-prepare and charge arrows. It takes one prefab from the
        /// given pool and applies the same color and orientation to every SymbolDirectPath among
        /// its children, so a prefab with several leaves turns them all alike.
        /// </summary>
        private GameObject SetSymbolDirect(ObjectPool pool, Vector3 worldPos, Color color, HexDirect toDir, SymbolDirectType directType)
        {
            GameObject tmpObj = pool.GetPoolObject();
            tmpObj.transform.position = worldPos;
            SymbolDirectPath[] spriteLeaves = tmpObj.GetComponentsInChildren<SymbolDirectPath>();
            for(int i = 0;i < spriteLeaves.Length;++i)
            {
                SymbolDirectPath curSpriteLeaf = spriteLeaves[i];
                curSpriteLeaf.SetColor(color);
                switch(directType) 
                {
                    case SymbolDirectType.Start:
                        curSpriteLeaf.SetSpriteStart(toDir);
                        break;
                    case SymbolDirectType.Link:
                        // Only toDir is known here, so the incoming side is taken as
                        // TileUnit.GetNegativeHexDirect(toDir). A Link runs straight through the
                        // tile, and an End is oriented toward that side.
                        HexDirect x = TileUnit.GetNegativeHexDirect(toDir);
                        curSpriteLeaf.SetSpriteLink(x, toDir);
                        break;
                    case SymbolDirectType.End:
                        HexDirect y = TileUnit.GetNegativeHexDirect(toDir);
                        curSpriteLeaf.SetSpriteEnd(y);
                        break;
                }
            }
            return tmpObj;
        }

        //开始/结束索敌锁定
        public GameObject ShowPlayerDirect(Vector3 worldPos, Color color, HexDirect toDir, SymbolDirectType directType)
        {
            return SetSymbolDirect(playerDirectPool, worldPos, color, toDir, directType);
        }

        public void RecycleAllPlayerDirect()
        {
            playerDirectPool.RecycleAllPoolObjects();
        }

        //显示敌人行动方向
        public GameObject ShowPrepareDirect(Vector3 worldPos, Color color, HexDirect toDir, SymbolDirectType directType)
        {
            return SetSymbolDirect(prepareDirectPool, worldPos, color, toDir, directType);
        }

        /// <summary>
        /// Null is ignored, so a caller can pass a marker reference that was never set.
        /// </summary>
        public void RecyclePrepareDirect(GameObject obj)
        {
            if(obj == null) return;

            prepareDirectPool.RecyclePoolObject(obj);
        }

        public void RecycleAllPrepareDirect()
        {
            prepareDirectPool.RecycleAllPoolObjects();
        }

        //显示充能后攻击方向
        public GameObject ShowChargePath(Vector3 worldPos, Color color, HexDirect toDir, SymbolDirectType directType)
        {
            return SetSymbolDirect(chargePathPool, worldPos, color, toDir, directType);
        }

        public void RecycleAllChargePath()
        {
            chargePathPool.RecycleAllPoolObjects();
        }

        public void RecycleChargePath(GameObject obj)
        {
            // Same null guard as RecyclePrepareDirect, for charge arrows returned by
            // ShowChargePath.
            if(obj == null) return;
            
            chargePathPool.RecyclePoolObject(obj);
        }

        //显示推箱子方向
        public GameObject ShowPush(Vector3 worldPos, HexDirect direct, Color color)
        {
            // Push, swap, melee and struggling markers are single SymbolDirect sprites turned to
            // one direction, unlike the path-piece arrows built by SetSymbolDirect.
            SymbolDirect tmpSprite = pushPool.GetPoolObject<SymbolDirect>();
            tmpSprite.SetSprite(direct);
            tmpSprite.SetColor(color);
            tmpSprite.transform.position = worldPos;

            tmpSprite.gameObject.SetActive(true);

            return tmpSprite.gameObject;
        }

        public void RecycleAllPush()
        {
            pushPool.RecycleAllPoolObjects();
        }

        //显示交换位置方向
        public GameObject ShowSwap(Vector3 worldPos, HexDirect direct)
        {
            // Swap markers get no tint, so they keep whatever color the pooled object already has.
            SymbolDirect tmpSprite = swapPool.GetPoolObject<SymbolDirect>();
            tmpSprite.SetSprite(direct);
            tmpSprite.transform.position = worldPos;

            tmpSprite.gameObject.SetActive(true);

            return tmpSprite.gameObject;
        }

        public void RecycleAllSwap()
        {
            swapPool.RecycleAllPoolObjects();
        }

        //显示搏击方向
        public GameObject ShowMeleeDirect(Vector3 worldPos, Color color, HexDirect direct)
        {
            // The returned object is what RecycleMeleeDirect takes to remove just this arrow.
            SymbolDirect tmpSprite = meleeDirectPool.GetPoolObject<SymbolDirect>();
            tmpSprite.SetColor(color);
            tmpSprite.SetSprite(direct);
            tmpSprite.transform.position = worldPos;

            tmpSprite.gameObject.SetActive(true);

            return tmpSprite.gameObject;
        }

        public void RecycleMeleeDirect(GameObject obj)
        {
            if(obj == null) return;

            meleeDirectPool.RecyclePoolObject(obj);
        }

        public void RecycleAllMeleeDirect()
        {
            meleeDirectPool.RecycleAllPoolObjects();
        }

        //显示挣扎方向
        public GameObject ShowStruggling(Vector3 worldPos, Color color, HexDirect direct)
        {
            SymbolDirect tmpSprite = strugglingPool.GetPoolObject<SymbolDirect>();
            // The Animator is looked up on the prefab's children each time the marker is shown.
            Animator anim = tmpSprite.gameObject.GetComponentInChildren<Animator>();

            tmpSprite.SetColor(color);
            tmpSprite.SetSprite(direct);
            tmpSprite.transform.position = worldPos;
            
            // Horizontal directions select animation type 0 and the four diagonal directions
            // select type 1. Any other HexDirect value leaves AniType as it was on the pooled
            // object.
            switch(direct)
            {
                case HexDirect.LEFT:
                case HexDirect.RIGHT:
                    anim.SetInteger("AniType", 0);
                    break;
                case HexDirect.TOP_RIGHT:
                case HexDirect.TOP_LEFT:
                case HexDirect.BOTTOM_LEFT:
                case HexDirect.BOTTOM_RIGHT:
                    anim.SetInteger("AniType", 1);
                    break;
            }

            tmpSprite.gameObject.SetActive(true);

            return tmpSprite.gameObject;
        }

        public void RecycleStruggling(GameObject obj)
        {
            if(obj == null) return;

            strugglingPool.RecyclePoolObject(obj);
        }

        public void RecycleAllStruggling()
        {
            strugglingPool.RecycleAllPoolObjects();
        }

        //显示数字
        public void ShowDamageNumber(Vector3 worldPos, int value, Color color)
        {
            // Damage numbers take the caller's color. The defend, heal and action-order variants
            // below repeat the same steps with a fixed color from GameColorData.
            SpriteNumber tmpSprite = numberPool.GetPoolObject<SpriteNumber>();

            tmpSprite.transform.position = worldPos;
            tmpSprite.SetColor(color);
            tmpSprite.SetNum(value);
            tmpSprite.SetAnchorCenter();
            tmpSprite.Show();
        }

        public void ShowDefendNumber(Vector3 worldPos, int value)
        {
            SpriteNumber tmpSprite = numberPool.GetPoolObject<SpriteNumber>();

            tmpSprite.transform.position = worldPos;
            tmpSprite.SetColor(GameColorData.instance.COLOR_DEFEND);
            tmpSprite.SetNum(value);
            tmpSprite.SetAnchorCenter();
            tmpSprite.Show();
        }

        public void ShowHealNumber(Vector3 worldPos, int value)
        {
            SpriteNumber tmpSprite = numberPool.GetPoolObject<SpriteNumber>();

            tmpSprite.transform.position = worldPos;
            tmpSprite.SetColor(GameColorData.instance.COLOR_HEAL);
            tmpSprite.SetNum(value);
            tmpSprite.SetAnchorCenter();
            tmpSprite.Show();
        }

        public void ShowActionOrderNumbr(Vector3 worldPos, int value)
        {
            SpriteNumber tmpSprite = numberPool.GetPoolObject<SpriteNumber>();

            tmpSprite.transform.position = worldPos;
            tmpSprite.SetColor(GameColorData.instance.COLOR_ACTION_ORDER);
            tmpSprite.SetNum(value);
            tmpSprite.SetAnchorCenter();
            tmpSprite.Show();
        }

        public void RecycleAllSymbolNumbers()
        {
            // All four number kinds share numberPool, so this clears damage, defend, heal and
            // action-order numbers together.
            numberPool.RecycleAllPoolObjects();
        }

        // ================ 静态文字表现 ================

        public void ShowStaticText(Vector3 pos, string text)
        {
            SymbolTextItem tmpObj = staticTextPool.GetPoolObject<SymbolTextItem>();
            // pos is a struct copy, so lifting it half a unit above the given point leaves the
            // caller's vector unchanged.
            pos.y += 0.5f;
            // Static texts are always yellow and have no icon.
            tmpObj.ShowTextStatic(pos, text, null, Color.yellow);
        }

        public void RecycleAllStaticText()
        {
            staticTextPool.RecycleAllPoolObjects();
        }

        // ================ Add Sub文字表现 ================

        public float ShowActionText(CharacterBase character, string text, bool isSub = false, Sprite icon = null)
        {
            // Sub texts use SYMBOL_SUB and others SYMBOL_ADD. The value from DoShowActionText is
            // passed through unchanged, and is 0 when the character is null.
            Color color = GameColorData.instance.SYMBOL_ADD;
            if(isSub) color = GameColorData.instance.SYMBOL_SUB;
            return DoShowActionText(character, text, isSub, icon, color);
        }

        public float ShowActionTextForAIAction(CharacterBase character, string text, Sprite icon)
        {
            // AI action texts always use the add path and counter, with only the color differing.
            Color color = GameColorData.instance.SYMBOL_AIACT;
            return DoShowActionText(character, text, false, icon, color);
        }

        /// <summary>
        /// Shows one text, then waits duration seconds (0.4 by default), so a caller yielding on it
        /// spaces consecutive texts apart.
        /// </summary>
        public IEnumerator PlayActionTextsProcess(CharacterBase character, string text, bool isSub, Sprite icon, float duration = 0.4f)
        {
            Color color = GameColorData.instance.SYMBOL_ADD;
            if(isSub) color = GameColorData.instance.SYMBOL_SUB;
            DoShowActionText(character, text, isSub, icon, color);
            yield return new WaitForSeconds(duration);
        }

        public IEnumerator PlayActionTextsProcess(ShowSymbolTextInfos symbolTextInfos, float duration = 2.0f)
        {
            // A null list ends the coroutine at once, with no text and no wait.
            if(symbolTextInfos == null) yield break;

            // The total duration is spread over the entries and then clamped. With 2.0 seconds and
            // 4 entries, 0.5 is clamped down to 0.4. With 20 entries, 0.1 is raised to 0.2. With 0
            // entries the float division gives infinity, which clamps to 0.4, and the loop does
            // not run.
            float interval = duration / symbolTextInfos.count;
            interval = Mathf.Clamp(interval, 0.2f, 0.4f);

            foreach(ShowSymbolTextInfo textEff in symbolTextInfos)
            {
                // Entries without a character or flag are skipped with a warning and cost no wait.
                if(!textEff.IsLegal())
                {
                    Debug.LogWarning("[PlayActionTextsProcess] textEff is Unlegal");
                    continue;
                }

                // The add-buff sound plays before the text appears, and only for entries that
                // IsPlayAddBuffSFX accepts.
                if(textEff.IsPlayAddBuffSFX())
                {
                    audioCtrl.PlaySFX(GameSFX.AddBuff);
                }

                // Entries flagged with isUseCustomColor are drawn in SYMBOL_TILE color straight
                // through DoShowActionText. The rest go through ShowActionText, which picks the
                // add or sub color from IsRemove.
                if(textEff.isUseCustomColor)
                {
                    Color color = GameColorData.instance.SYMBOL_TILE;
                    DoShowActionText(textEff.dstChara, 
                        textEff.GetStr(), 
                        textEff.IsRemove(),
                        textEff.GetSprite(),
                        color);
                }
                else
                {
                    ShowActionText(textEff.dstChara, 
                    textEff.GetStr(), 
                    textEff.IsRemove(),
                    textEff.GetSprite());
                }

                // The wait follows each shown entry, so n legal entries take about n times
                // interval, including a wait after the last one.
                yield return new WaitForSeconds(interval);
            }
        }

        private float DoShowActionText(CharacterBase character, string text, bool isSub, Sprite icon, Color color)
        {
            // A null character returns 0 before anything is taken from the pool, so no pooled text
            // is used.
            if(character == null) return 0.0f;

            SymbolTextItem tmpObj = actionTextPool.GetPoolObject<SymbolTextItem>();
            Vector3 showPos = character.transform.position;
            // Sub and add texts keep separate counters on the character. Each call increments the
            // matching counter, passes the new count to the text item with the character's
            // matching callback, and plays the EndBuff or AddBuff effect at the character's
            // position.
            if(isSub)
            {
                int curSymbolCnt = character.AddAndGetSubSymbolCnt();
                effectCtrl.PlayActionEffect(ActionEffect.EndBuff, showPos);
                return tmpObj.PlaySub(curSymbolCnt, showPos, text, icon, color, character.OnSubUsingSubSymbolCnt);
            }
            else
            {
                int curSymbolCnt = character.AddAndGetAddSymbolCnt();
                effectCtrl.PlayActionEffect(ActionEffect.AddBuff, showPos);
                return tmpObj.PlayAdd(curSymbolCnt, showPos, text, icon, color, character.OnSubUsingAddSymbolCnt);
            }
        }

        //显示技能阵营的标记
        public GameObject ShowSymbolStar(Vector3 worldPos)
        {
            // The returned star can be removed alone through RecycleStarSymbolStar.
            GameObject go = starPool.GetPoolObject();
            go.transform.position = worldPos;
            go.SetActive(true);
            return go;
        }

        public void RecycleAllSymbolStars()
        {
            starPool.RecycleAllPoolObjects();
        }

        public void RecycleStarSymbolStar(GameObject obj)
        {
            starPool.RecyclePoolObject(obj);
        }

        //显示跳跃
        public GameObject ShowParabola(Vector3 worldPos, HexDirect direct, SymbolDirectType symbolDirect, Color color)
        {
            // Both the direction and the SymbolDirectType piece go to SetSprite, which picks the
            // arc sprite for this tile.
            SymbolParabola tmpSprite = parabolaPool.GetPoolObject<SymbolParabola>();
            tmpSprite.SetSprite(direct, symbolDirect);
            tmpSprite.SetColor(color);
            tmpSprite.transform.position = worldPos;

            tmpSprite.gameObject.SetActive(true);

            return tmpSprite.gameObject;
        }

        public void RecycleAllParabola()
        {
            parabolaPool.RecycleAllPoolObjects();
        }

        /// <summary>
        /// Returns one arc taken from parabolaPool. Arcs from ShowPlayerParabola belong to
        /// playerParabolaPool instead.
        /// </summary>
        public void RecycleParabolaObject(GameObject obj)
        {
            parabolaPool.RecyclePoolObject(obj);
        }

        public GameObject ShowPlayerParabola(Vector3 worldPos, HexDirect direct, SymbolDirectType symbolDirect, Color color)
        {
            // Same steps as ShowParabola but from a separate pool, so player arcs are cleared by
            // RecycleAllPlayerParabola and enemy arcs by RecycleAllParabola.
            SymbolParabola tmpSprite = playerParabolaPool.GetPoolObject<SymbolParabola>();
            tmpSprite.SetSprite(direct, symbolDirect);
            tmpSprite.SetColor(color);
            tmpSprite.transform.position = worldPos;

            tmpSprite.gameObject.SetActive(true);

            return tmpSprite.gameObject;
        }

        //显示预判陷阱击中动画标记
        public GameObject ShowTrapHit(Vector3 worldPos)
        {
            // Trap-hit markers are only returned together, through RecycleAllTrapHit.
            GameObject go = trapHitPool.GetPoolObject();
            go.transform.position = worldPos;
            go.SetActive(true);
            return go;
        }

        public void RecycleAllTrapHit()
        {
            trapHitPool.RecycleAllPoolObjects();
        }

        /// <summary>
        /// Clears only arcs made by ShowPlayerParabola.
        /// </summary>
        public void RecycleAllPlayerParabola()
        {
            playerParabolaPool.RecycleAllPoolObjects();
        }
    }
}
