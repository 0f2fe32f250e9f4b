/*
 * Represents one cell of a hex board in cube coordinates (x, y, z). Every step changes two
 * components by one in opposite signs, so x+y+z stays fixed, and SetPosition maps those
 * coordinates to a local scene position. Static helpers convert between directions, cube offsets
 * and scene deltas, measure distance, and walk straight lines through each tile's neighborTiles
 * array. RegisterNeighborTiles fills that array once Init has given every tile its position.
 * Instance methods answer occupancy questions for characters, items and traps, keep per-tile
 * status effects and their particles, and forward pointer input to callbacks supplied in Init. All
 * tiles share the static _tileCtrl for lookups, status flag data and symbol stars, so it must be
 * set before those paths run.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DrabeVan;
using Survivor;

namespace Survivor
{
	/// <summary>
	/// Implements IEquippableSlot so a card can be placed onto a board cell; the slot holds at most
	/// one item, kept in itemBase.
	/// </summary>
	public class TileUnit : MonoBehaviour, IEquippableSlot
	{
		public delegate void OnTileUnitCallback(TileUnit tile);

		/// <summary>
		/// Tinted in Init with a random brightness of the shared tile colour, so neighbouring tiles
		/// look slightly different.
		/// </summary>
		[SerializeField] private SpriteRenderer tileImg;

		/// <summary>
		/// At most one of these two systems plays at a time; SetVisualType stops both before
		/// starting the one matching the status.
		/// </summary>
		[SerializeField] private ParticleSystem curseParticleSystem;
		[SerializeField] private ParticleSystem burnParticleSystem;

		/// <summary>
		/// Shared by every tile and set outside this class. GetTile, GetTileByDeltaHexPos,
		/// AddTileStatus and the symbol star methods dereference it without a check.
		/// </summary>
		public static TileController _tileCtrl = null;

		/// <summary>
		/// Set once in Init, which also encodes it into the GameObject name.
		/// </summary>
		public Vector3Int hexPosition { get; private set; }
		public CharacterBase charaBase { get; private set; }

		public int movableCost = 1;

		/// <summary>
		/// Holds at most one item: AddItem refuses a second one, and RemoveItem only clears the
		/// matching one.
		/// </summary>
		public ItemBase itemBase;
		public CharacterBase deadBody;

		private GameObject symbolStar = null;

		/// <summary>
		/// Scene spacing: a RIGHT or LEFT step moves 2*INTERVAL_X, and a diagonal step moves
		/// INTERVAL_X horizontally and INTERVAL_Y vertically, matching SetPosition.
		/// </summary>
		public static readonly float INTERVAL_X = 1f;
		public static readonly float INTERVAL_Y = 1f;

		public int aiMovablePriority { get; private set; }

		/// <summary>
		/// Indexed by (int)HexDirect, so the enum values are taken to run 0..Count-1; a null slot
		/// means the board ends in that direction.
		/// </summary>
		public TileUnit[] neighborTiles = new TileUnit[Enum<HexDirect>.Count];

		private OnTileUnitCallback onTileUnitClick = null;
		private OnTileUnitCallback onTileUnitEnter = null;
		private OnTileUnitCallback onTileUnitExit = null;

		private Action<ItemBase> onRemoveItemCallback = null;
		private Func<TileUnit, Card, ItemBase> onPutdownItemCallback = null;

		/// <summary>
		/// Score given to the centre tile; each step away from it costs one point in
		/// SetAIMovablePriority.
		/// </summary>
		private readonly int aiMovablePriorityMax = 10;

		/// <summary>
		/// Status whose particles are currently shown; it can differ from tileStatus until
		/// UpdateVisualTileStatus runs.
		/// </summary>
		private TileStatusType currentTileStatus = TileStatusType.None;

		public CharacterFlagDataOfTile tileStatus = null;

		/// <summary>
		/// Scene offset of one step, consistent with SetPosition: the TOP_RIGHT cube delta (1,0,-1)
		/// gives x = 1 - 0 = 1 and y = -(-1) = 1, the same (1,1) returned here. Unknown values
		/// return zero.
		/// </summary>
		public static Vector3 GetDeltaPosition(HexDirect direct)
		{
			Vector3 delta = Vector3.zero;

			switch (direct)
			{
				case HexDirect.TOP_RIGHT:
					delta.x = INTERVAL_X;
					delta.y = INTERVAL_Y;
					break;

				case HexDirect.RIGHT:
					delta.x = INTERVAL_X * 2;
					break;

				case HexDirect.BOTTOM_RIGHT:
					delta.x = INTERVAL_X;
					delta.y = -INTERVAL_Y;
					break;

				case HexDirect.BOTTOM_LEFT:
					delta.x = -INTERVAL_X;
					delta.y = -INTERVAL_Y;
					break;

				case HexDirect.LEFT:
					delta.x = -INTERVAL_X * 2;
					break;

				case HexDirect.TOP_LEFT:
					delta.x = -INTERVAL_X;
					delta.y = INTERVAL_Y;
					break;
			}

			return delta;
		}

		public static Vector3Int GetNeighborHexPos(HexDirect dir, Vector3Int srcPos)
		{
			// Pure arithmetic: the result may lie off the board.
			return srcPos + GetDeltaHexPos(dir, 1);
		}

		/// <summary>
		/// Each case changes two components by length with opposite signs, keeping x+y+z constant;
		/// e.g. RIGHT with length 3 gives (3,-3,0). A value outside the six cases yields zero.
		/// </summary>
		public static Vector3Int GetDeltaHexPos(HexDirect dir, int length)
		{
			Vector3Int deltaPos = Vector3Int.zero;

			switch (dir)
			{
				case HexDirect.TOP_RIGHT:
					deltaPos.x += length;
					deltaPos.z -= length;
					break;

				case HexDirect.RIGHT:
					deltaPos.x += length;
					deltaPos.y -= length;
					break;

				case HexDirect.BOTTOM_RIGHT:
					deltaPos.y -= length;
					deltaPos.z += length;
					break;

				case HexDirect.BOTTOM_LEFT:
					deltaPos.x -= length;
					deltaPos.z += length;
					break;

				case HexDirect.LEFT:
					deltaPos.x -= length;
					deltaPos.y += length;
					break;

				case HexDirect.TOP_LEFT:
					deltaPos.y += length;
					deltaPos.z -= length;
					break;
			}

			return deltaPos;
		}

		/// <summary>
		/// 计算目标方向，距离为radius的海克斯坐标
		/// </summary>
		/// <param name="srcHexPos"></param>
		/// <param name="direct"></param>
		/// <param name="radius"></param>
		/// <returns></returns>
		public static Vector3Int GetDirectHexPos(TileUnit srcTile, HexDirect direct, int radius)
		{
			// No bounds check is made, so the position may lie outside the board.
			Vector3Int delta = GetDeltaHexPos(direct, radius);
			return srcTile.hexPosition + delta;
		}

		/// <summary>
		/// Rotates the offset one direction clockwise via (x,y,z) -&gt; (-z,-x,-y): TOP_RIGHT with
		/// radius 2 is (2,0,-2), which becomes (2,-2,0), i.e. RIGHT with radius 2.
		/// </summary>
		public static Vector3Int GetClockwiseHexPos(TileUnit srcTile, HexDirect direct, int radius)
		{
			Vector3Int delta = GetDeltaHexPos(direct, radius);
			int x = delta.x;
			int y = delta.y;
			int z = delta.z;
			delta = new Vector3Int(-z, -x, -y);

			return srcTile.hexPosition + delta;
		}

		/// <summary>
		/// Rotates the other way via (x,y,z) -&gt; (-y,-z,-x): TOP_RIGHT (1,0,-1) becomes (0,1,-1),
		/// which is TOP_LEFT.
		/// </summary>
		public static Vector3Int GetAnticlockwiseHexPos(TileUnit srcTile, HexDirect direct, int radius)
		{
			Vector3Int delta = GetDeltaHexPos(direct, radius);
			int x = delta.x;
			int y = delta.y;
			int z = delta.z;
			delta = new Vector3Int(-y, -z, -x);

			return srcTile.hexPosition + delta;
		}

		/// <summary>
		/// Offset from src to dst in cube units; no board lookup is involved.
		/// </summary>
		public static Vector3Int GetDeltaHexPos(TileUnit srcTile, TileUnit dstTile)
		{
			return dstTile.hexPosition - srcTile.hexPosition;
		}

		public static HexDirect? GetTileDeltaHexDirect(TileUnit srcTile, TileUnit dstTile)
		{
			// Delegates to the overload and discards the step count.
			int delta = 0;
			return GetTileDeltaHexDirect(srcTile, dstTile, out delta);
		}

		/// <summary>
		/// Only tiles on one of the three straight axes get a direction. The shared component picks
		/// the axis, the sign of the difference picks the way, and delta receives the step count.
		/// E.g. (0,0,0) to (3,0,-3) shares y and x grows, giving TOP_RIGHT with delta 3. The same
		/// tile, or an off-axis pair, returns null with delta 0.
		/// </summary>
		public static HexDirect? GetTileDeltaHexDirect(TileUnit srcTile, TileUnit dstTile, out int delta)
		{
			delta = 0;
			int deltaValue = 0;
			if (srcTile == dstTile)
			{
				return null;
			}

			if (srcTile.hexPosition.x == dstTile.hexPosition.x)
			{
				deltaValue = dstTile.hexPosition.y - srcTile.hexPosition.y;
				delta = Mathf.Abs(deltaValue);
				if (deltaValue > 0)
				{
					return HexDirect.TOP_LEFT;
				}
				else
				{
					return HexDirect.BOTTOM_RIGHT;
				}
			}
			else if (srcTile.hexPosition.y == dstTile.hexPosition.y)
			{
				deltaValue = dstTile.hexPosition.x - srcTile.hexPosition.x;
				delta = Mathf.Abs(deltaValue);
				if (deltaValue > 0)
				{
					return HexDirect.TOP_RIGHT;
				}
				else
				{
					return HexDirect.BOTTOM_LEFT;
				}
			}
			else if (srcTile.hexPosition.z == dstTile.hexPosition.z)
			{
				deltaValue = dstTile.hexPosition.x - srcTile.hexPosition.x;
				delta = Mathf.Abs(deltaValue);
				if (deltaValue > 0)
				{
					return HexDirect.RIGHT;
				}
				else
				{
					return HexDirect.LEFT;
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Picks one of six directions from a scene-space delta. The horizontal direction wins only
		/// when |dx| &gt; |dy|, so ties fall to a diagonal, and dx = 0 counts as the right side.
		/// E.g. delta (1,1) gives TOP_RIGHT and (2,1) gives RIGHT.
		/// </summary>
		public static HexDirect GetTileHexDirect(Vector3 srcPos, Vector3 dstPos)
		{
			Vector3 deltaVec = dstPos - srcPos;

			if (deltaVec.x >= 0)
			{
				if (Mathf.Abs(deltaVec.x) > Mathf.Abs(deltaVec.y))
				{
					// 右
					return HexDirect.RIGHT;
				}
				else
				{
					if (deltaVec.y > 0)
					{
						// 右上
						return HexDirect.TOP_RIGHT;
					}
					else
					{
						// 右下
						return HexDirect.BOTTOM_RIGHT;
					}
				}
			}
			else
			{
				if (Mathf.Abs(deltaVec.x) > Mathf.Abs(deltaVec.y))
				{
					// 左
					return HexDirect.LEFT;
				}
				else
				{
					if (deltaVec.y > 0)
					{
						// 左上
						return HexDirect.TOP_LEFT;
					}
					else
					{
						// 左下
						return HexDirect.BOTTOM_LEFT;
					}
				}
			}
		}

		/// <summary>
		/// Returns the one or two directions that point toward dstPos. Equal magnitudes give a
		/// single diagonal. Otherwise the horizontal direction comes first, followed by the
		/// diagonal on the side of dy: e.g. (3,1) gives RIGHT then TOP_RIGHT. A purely vertical
		/// delta gives both upper or both lower diagonals, and a zero delta gives BOTTOM_LEFT.
		/// </summary>
		public static List<HexDirect> GetTileHexDirects(Vector3 srcPos, Vector3 dstPos)
		{
			List<HexDirect> dirList = new List<HexDirect>();
			Vector3 deltaVec = dstPos - srcPos;

			if (Mathf.Approximately(Mathf.Abs(deltaVec.x), Mathf.Abs(deltaVec.y)))
			{
				if (deltaVec.x > 0)
				{
					if (deltaVec.y > 0)
					{
						// 右上
						dirList.Add(HexDirect.TOP_RIGHT);
					}
					else
					{
						// 右下
						dirList.Add(HexDirect.BOTTOM_RIGHT);
					}
				}
				else
				{
					if (deltaVec.y > 0)
					{
						// 左上
						dirList.Add(HexDirect.TOP_LEFT);
					}
					else
					{
						// 左下
						dirList.Add(HexDirect.BOTTOM_LEFT);
					}
				}
			}
			else
			{
				if (deltaVec.x > 0)
				{
					dirList.Add(HexDirect.RIGHT);
					if (deltaVec.y > 0)
					{
						// 右上
						dirList.Add(HexDirect.TOP_RIGHT);
					}
					else if (deltaVec.y < 0)
					{
						// 右下
						dirList.Add(HexDirect.BOTTOM_RIGHT);
					}
				}
				else if (deltaVec.x < 0)
				{
					dirList.Add(HexDirect.LEFT);
					if (deltaVec.y > 0)
					{
						// 左上
						dirList.Add(HexDirect.TOP_LEFT);
					}
					else if (deltaVec.y < 0)
					{
						// 左下
						dirList.Add(HexDirect.BOTTOM_LEFT);
					}
				}
				else
				{
					if (deltaVec.y > 0)
					{
						// 左上
						dirList.Add(HexDirect.TOP_LEFT);
						// 右上
						dirList.Add(HexDirect.TOP_RIGHT);
					}
					else if (deltaVec.y < 0)
					{
						// 左下
						dirList.Add(HexDirect.BOTTOM_LEFT);
						// 右下
						dirList.Add(HexDirect.BOTTOM_RIGHT);
					}
				}
			}

			return dirList;
		}

		public static HexDirect GetNegativeHexDirect(HexDirect srcDirect)
		{
			switch (srcDirect)
			{
				case HexDirect.TOP_RIGHT: return HexDirect.BOTTOM_LEFT;
				case HexDirect.RIGHT: return HexDirect.LEFT;
				case HexDirect.BOTTOM_RIGHT: return HexDirect.TOP_LEFT;
				case HexDirect.BOTTOM_LEFT: return HexDirect.TOP_RIGHT;
				case HexDirect.LEFT: return HexDirect.RIGHT;
				case HexDirect.TOP_LEFT: return HexDirect.BOTTOM_RIGHT;
				// Values outside the six directions fall back to RIGHT.
				default:
					return HexDirect.RIGHT;
			}
		}

		public static int GetHexDistance(Vector3Int srcHexPos, Vector3Int dstHexPos)
		{
			// Cube distance is the largest absolute component; e.g. from (0,0,0) to (2,-1,-1) it
			// is 2.
			Vector3Int delta = dstHexPos - srcHexPos;
			return Mathf.Max(Mathf.Abs(delta.x), Mathf.Abs(delta.y), Mathf.Abs(delta.z));
		}

		public static TileUnit GetTile(Vector3Int hexPos)
		{
			// Delegates to the shared controller; the result for positions off the board is
			// whatever _tileCtrl.GetTile returns.
			return _tileCtrl.GetTile(hexPos);
		}

		public static TileUnit GetDirectTilesByCheckTrap(TileUnit srcTile, TileUnit dstTile, HexDirect direct, List<TileUnit> path = null)
		{
			// Walks recursively from srcTile along direct, one neighbour per call. It returns
			// dstTile when reached, the first tile holding a trap, or dstTile again if the board
			// edge comes first. The destination test precedes the trap test, so a trap on dstTile
			// still returns dstTile. When path is given it collects srcTile, each tile passed and
			// the stopping tile; a walk that hits the edge ends the path on the last tile before
			// it.
			if (path != null)
			{
				path.Add(srcTile);
			}

			TileUnit newNeighborTile = srcTile.GetNeighborTile(direct);
			if (newNeighborTile == null)
			{
				return dstTile;
			}

			// 在方向上找到dstTile
			if (newNeighborTile == dstTile)
			{
				if (path != null)
				{
					path.Add(newNeighborTile);
				}

				return newNeighborTile;
			}

			// 中途检查到陷阱
			if (newNeighborTile.HasTrap())
			{
				if (path != null)
				{
					path.Add(newNeighborTile);
				}

				return newNeighborTile;
			}

			return GetDirectTilesByCheckTrap(newNeighborTile, dstTile, direct, path);
		}

		/// <summary>
		/// 根据原地砖和目标地砖方向，以及指定的uiSrcTile，获取应该到达的目标地砖
		/// </summary>
		/// <param name="oriSrcTile"></param>
		/// <param name="oriDstTile"></param>
		/// <param name="newSrcTile"></param>
		/// <returns></returns>
		public static TileUnit GetNewDstTileByDirect(TileUnit oriSrcTile, TileUnit oriDstTile, TileUnit newSrcTile, bool isStopAtBorder )
		{
			// Replays the straight-line offset from oriSrcTile to oriDstTile starting at
			// newSrcTile; e.g. a 2-step RIGHT offset returns the tile 2 steps RIGHT of newSrcTile.
			// It returns null when the original pair is not on an axis, when the walk fails, or
			// when it ends on newSrcTile itself.
			if (oriSrcTile == newSrcTile)
			{
				return oriDstTile;
			}

			int deltaCnt = 0;
			HexDirect? oriDirect = GetTileDeltaHexDirect(oriSrcTile, oriDstTile, out deltaCnt);
			if(oriDirect == null)
			{
				Debug.LogWarning("GetNewDstTileByDirect oriDirect is null");
				return null;
			}

			TileUnit newDstTile = newSrcTile.GetNeighborTile(oriDirect.Value, deltaCnt, isStopAtBorder);
			if( newDstTile == null )
			{
				Debug.Log("GetNewDstTileByDirect newDstTile is null");
				return null;
			}
			if( newSrcTile == newDstTile )
			{
				Debug.Log("GetNewDstTileByDirect newSrcTile == newDstTile");
				return null;
			}

			return newDstTile;
		}

		/// <summary>
		/// 根据原地砖和目标地砖方向的对称方向，以及指定的uiSrcTile，获取应该到达的目标地砖
		/// </summary>
		/// <param name="oriSrcTile"></param>
		/// <param name="oriDstTile"></param>
		/// <param name="isStopAtBorder"></param>
		/// <returns></returns>
		public static TileUnit GetNewDstTileByNegativeHexDirect(TileUnit oriSrcTile, TileUnit oriDstTile, bool isStopAtBorder)
		{
			// Mirrors the original offset through oriSrcTile: a 2-step RIGHT offset yields the
			// tile 2 steps LEFT of oriSrcTile. The null cases are the same as in
			// GetNewDstTileByDirect.
			int deltaCnt = 0;
			HexDirect? oriDirect = GetTileDeltaHexDirect(oriSrcTile, oriDstTile, out deltaCnt);
			if (oriDirect == null)
			{
				Debug.LogWarning("GetNewDstTileByNegativeHexDirect oriDirect is null");
				return null;
			}

			HexDirect negativeHexDirect = GetNegativeHexDirect(oriDirect.Value);
			TileUnit newDstTile = oriSrcTile.GetNeighborTile(negativeHexDirect, deltaCnt, isStopAtBorder);
			if (newDstTile == null)
			{
				Debug.Log("GetNewDstTileByNegativeHexDirect newDstTile is null");
				return null;
			}
			if (oriSrcTile == newDstTile)
			{
				Debug.Log("GetNewDstTileByNegativeHexDirect newSrcTile == newDstTile");
				return null;
			}

			return newDstTile;
		}

		#region Unity event

		void Awake()
		{
			var listener = EventTriggerListener.Get(gameObject);
			listener.onPointerClick = OnClick;
			// Drops are routed to OnClick too, so dropping onto a tile raises the click callback,
			// subject to OnClick's left-button check.
			listener.onDrop = OnClick;
			listener.onPointerEnter = OnEnter;
			listener.onPointerExit = OnExit;
		}

		public void Init(Vector3Int hexPos, OnTileUnitCallback onClick, OnTileUnitCallback onEnter, OnTileUnitCallback onExit)
		{
			// Must run before RegisterNeighborTiles on any tile, since the neighbour lookup reads
			// hexPosition.
			hexPosition = hexPos;
			onTileUnitClick = onClick;
			onTileUnitEnter = onEnter;
			onTileUnitExit = onExit;
			// Each coordinate is padded to three digits, e.g. (1,2,3) gives 001_002_003.
			name = string.Format("{0:000}_{1:000}_{2:000}", hexPos.x, hexPos.y, hexPos.z);

			SetPosition(hexPos);
			SetAIMovablePriority(hexPos);

			Color tileColor = (GameColorData.instance.COLOR_TILE );
			// Multiplying a Color by a float scales alpha as well, so alpha is restored on the
			// next line; only brightness varies, by 70 to 100 percent.
			var randColor = tileColor * UnityEngine.Random.Range(0.7f, 1f);
			randColor.a = tileColor.a;
			tileImg.color = randColor;
			SetVisualType( TileStatusType.None);
		}

		private void SetAIMovablePriority(Vector3Int hexPos)
		{
			// E.g. a tile 3 steps from ConstValue.HEXPOS_CENTER_TILE scores 10 - 3 = 7; tiles more
			// than 10 steps away go negative.
			aiMovablePriority = aiMovablePriorityMax - GetHexDistance(ConstValue.HEXPOS_CENTER_TILE, hexPos);
		}

		public int GetDynamicMovablePriority(CharacterBase srcChar)
		{
			// Penalises crowding: -2 for each neighbour holding a character with srcChar's tag,
			// other than srcChar itself. Two such allies give -4, and six give the minimum of -12.
			int movableScore = 0;
			foreach (var tile in this.neighborTiles)
			{
				if (tile == null)
				{
					continue;
				}
				var chara = tile.charaBase;
				if (chara == null)
				{
					continue;
				}
				if (chara == srcChar)
				{
					continue;
				}
				if (chara.CompareTag(srcChar.tag))
				{
					movableScore += -2;
				}
			}

			return movableScore;
		}

		/// <summary>
		/// 环绕，后下
		/// </summary>
		/// <param name="preAttTiles"></param>
		/// <returns></returns>
		public int GetDynamicSurroundPriority(List<TileUnit> preAttTiles)
		{
			// Returns 0 as soon as any neighbour is in preAttTiles, otherwise 2; preAttTiles must
			// not be null.
			foreach (var tile in this.neighborTiles)
			{
				if (tile == null)
				{
					continue;
				}

				if (preAttTiles.Contains(tile))
				{
					// 优先级低
					return 0;
				}
			}

			return 2;
		}
		#endregion

		public void SetItemCtrlCallback(ItemController itemCtrl)
		{
			// Must be called before RemoveCard or SetCard is used through IEquippableSlot, because
			// those invoke these delegates without a null check.
			onRemoveItemCallback = itemCtrl.RecycleUsingItem;
			onPutdownItemCallback = itemCtrl.PutDownItem;
		}

		public void Free()
		{
			// Clears only occupancy references; deadBody, the tile status and the symbol star are
			// left as they are.
			charaBase = null;
			itemBase = null;
		}

		public void SetPosition(Vector3Int hexPos)
		{
			Vector3 pos = Vector3.zero;
			// Projects cube coordinates onto the plane, with x taken from x minus y and y from -z;
			// e.g. (1,-1,0) lands at (2,0), one RIGHT step from the origin.
			pos.x = hexPos.x * INTERVAL_X + hexPos.y * -INTERVAL_X;
			pos.y = hexPos.z * -INTERVAL_Y;
			transform.localPosition = pos;
		}

		public void RegisterNeighborTiles(Dictionary<Vector3Int, TileUnit> totalTiles)
		{
			// Rebuilds the array if it is missing or sized for a different number of directions.
			if (neighborTiles == null || neighborTiles.Length != Enum<HexDirect>.Count)
			{
				neighborTiles = new TileUnit[Enum<HexDirect>.Count];
			}

			TileUnit tempTile = null;
			foreach (HexDirect direct in Enum.GetValues(typeof(HexDirect)))
			{
				var neighborHexPos = TileUnit.GetNeighborHexPos(direct, this.hexPosition);
				tempTile = null;
				// A slot with no tile at that position keeps its current value; in a freshly
				// created array that value is null, which marks the board edge.
				if(totalTiles.TryGetValue(neighborHexPos, out tempTile))
				{
					neighborTiles[(int)direct] = tempTile;
				}
			}
		}

		public HexDirect? GetNeighborTileDirect(TileUnit dstTile)
		{
			// Scans slots in index order and turns the matching index back into a HexDirect by
			// passing its decimal string to TryEnum. A null dstTile matches the first empty slot,
			// so the method then returns an edge direction.
			for (int i = 0; i < neighborTiles.Length; i++)
			{
				var neighborTile = neighborTiles[i];
				if (neighborTile == dstTile)
				{
					HexDirect outDirect = HexDirect.TOP_RIGHT;
					if (DrabeVan.StringExtension.TryEnum<HexDirect>(i.ToString(), out outDirect))
					{
						return outDirect;
					}
				}
			}

			return null;
		}

		public bool HasNeighborTile(TileUnit dstTile)
		{
			var direct = GetNeighborTileDirect(dstTile);
			return direct != null;
		}

		public TileUnit GetNeighborTile(HexDirect direct)
		{
			int index = (int)direct;
			// Only the upper bound is checked, since the index comes from an enum cast.
			if( index >= neighborTiles.Length )
			{
				Debug.LogError("[TileUnit] GetNeighborTile ERROR: " + name);
				return null;
			}
			return neighborTiles[index];
		}

		public TileUnit GetNeighborTile(HexDirect direct, int delta, bool isStopAtBorder = false)
		{
			// Steps delta times along direct, so a delta of 0 or less returns this tile. At the
			// edge, isStopAtBorder returns the last tile reached: e.g. delta 5 with the edge 2
			// steps away gives the tile 2 steps out. It returns null if not even one step was
			// possible. Without isStopAtBorder the walk returns null at the edge.
			TileUnit tile = this;
			for(int i = 0; i < delta; i++)
			{
				TileUnit newTile = tile.GetNeighborTile(direct);
				if( newTile == null )
				{
					if (isStopAtBorder)
					{
						if (tile == this)
						{
							return null;
						}
						return tile;
					}
					return null;
				}
				tile = newTile;
			}
			return tile;
		}

		public List<TileUnit> GetNeighborTiles()
		{
			var tiles = new List<TileUnit>();
			foreach (var tile in neighborTiles)
			{
				if (tile == null)
					continue;
				tiles.Add(tile);
			}

			return tiles;
		}

		public int GetCharacterCountOfNeighbors()
		{
			int charCount = 0;
			foreach (var tile in neighborTiles)
			{
				if (tile == null)
					continue;
				if (tile.charaBase == null)
				{
					continue;
				}
				charCount++;
			}

			return charCount;
		}

		/// <summary>
		/// 取周围无item坐标中，满足无char优先的坐标
		/// 1、周围没有char
		/// 2、如果都有char，则取point最大的
		/// </summary>
		/// <param name="radius"></param>
		/// <returns></returns>
		public TileUnit GetRandomNoItemNeighborTileNoCharFirst( int radius = 3, int minRadius = -1)
		{
			// Candidates come from GetNoItemNeighborMapUnits. The scan starts at a random index
			// and wraps, so ties are broken randomly.
			var noItemMapUnits = GetNoItemNeighborMapUnits(radius, minRadius);
			if(noItemMapUnits == null || noItemMapUnits.Count <= 0)
			{
				return null;
			}
			int startIndex = UnityEngine.Random.Range(0, noItemMapUnits.Count);
			MapUnit rstMapUnit = null;
			for (int i = 0; i < noItemMapUnits.Count; i++)
			{
				if(startIndex >= noItemMapUnits.Count)
				{
					startIndex = 0;
				}
				MapUnit mapUnit = noItemMapUnits[startIndex];
				startIndex++;
				if (mapUnit == null)
				{
					continue;
				}

				// 第一次赋值
				if(rstMapUnit == null)
				{
					rstMapUnit = mapUnit;
					continue;
				}
				// 当前mapUnit无角色：rstMapUnit有角色则替换，否则判断point
				if (mapUnit.tile.charaBase == null)
				{
					if (rstMapUnit.tile.charaBase != null)
					{
						rstMapUnit = mapUnit;
					}
					else if (rstMapUnit.point < mapUnit.point)
					{
						rstMapUnit = mapUnit;
					}
				}
			}

			if( rstMapUnit == null )
			{
				Debug.LogWarning("[TileUnit] GetRandomNoItemNeighborTileNoCharFirst no find any");
			}

			return rstMapUnit.tile;
		}

		public TileUnit GetTileByDeltaHexPos(Vector3Int deltaHexPos)
		{
			// Looks up through _tileCtrl rather than neighborTiles, so offsets of any length work.
			var neighborTilePos = hexPosition + deltaHexPos;
			return _tileCtrl.GetTile(neighborTilePos);
		}

		/// <summary>
		/// 1格: MISSING_TARGET_ITEM
		/// radius格: 无item TileUnit中取最近的一个，若都有item返回最近的TileUnit
		/// </summary>
		/// <param name="radius"></param>
		/// <returns></returns>
		public TileUnit GetNoItemNeighborTile(int radius)
		{
			// The tile itself wins when it holds no item. Otherwise units within radius are
			// scanned in the order SortByPoint leaves them. The first one with neither item nor
			// character is returned, else the first item-free one, else null.
			if (!HasItem())
			{
				return this;
			}

			CircleMap circleMap = new CircleMap(this, radius);
			circleMap.SortByPoint();

			TileUnit firstItemTile = null;
			foreach (var mapUnit in circleMap)
			{
				if (!mapUnit.tile.HasItem())
				{
					if(firstItemTile == null)
					{
						firstItemTile = mapUnit.tile;
					}
					if (mapUnit.tile.charaBase == null)
					{
						return mapUnit.tile;
					}
				}
			}
			// 避免出错，返回任意tile
			return firstItemTile;
		}

		public List<MapUnit> GetNoItemNeighborMapUnits(int radius, int minRadius = -1)
		{
			// Keeps each unit from a CircleMap built with radius and minRadius whose tile has no
			// item, in CircleMap's order.
			var tiles = new List<MapUnit>();

			CircleMap circleMap = new CircleMap(this, radius, minRadius);

			foreach (var mapUnit in circleMap)
			{
				if (!mapUnit.tile.HasItem())
				{
					tiles.Add(mapUnit);
				}
			}

			return tiles;
		}

		public TileUnit GetNoCharaNeighborTile(int radius)
		{
			// Same pattern as GetNoItemNeighborTile but for characters only; it returns null when
			// every tile in range is occupied.
			if (!HasCharacter())
			{
				return this;
			}

			CircleMap circleMap = new CircleMap(this, radius);
			circleMap.SortByPoint();

			foreach (var mapUnit in circleMap)
			{
				if (!mapUnit.tile.HasCharacter())
				{
					return mapUnit.tile;
				}
			}

			return null;
		}

		public List<TileUnit> GetNoCharaNeighborTiles(int radius, int minRadius = -1, List<TileUnit> skipTiles = null )
		{
			var tiles = new List<TileUnit>();

			CircleMap circleMap = new CircleMap(this, radius, minRadius);

			foreach (var mapUnit in circleMap)
			{
				if (!mapUnit.tile.HasCharacter())
				{
					// 跳过目标
					if( skipTiles != null )
					{
						if( skipTiles.Contains(mapUnit.tile))
						{
							continue;
						}
					}

					tiles.Add(mapUnit.tile);
				}
			}

			return tiles;
		}

		public TileUnit GetNoCharaRandomNeighborTile(int radius = 1)
		{
			CircleMap circleMap = new CircleMap(this, radius);

			// With no map units, Random.Range(0, 0) returns 0 and the loop never runs, so the
			// result is null. Otherwise the scan starts at a random unit, wraps, and returns the
			// first tile without a character.
			int startIndex = UnityEngine.Random.Range(0, circleMap.mapUnits.Count);
			for (int i = 0; i < circleMap.mapUnits.Count; i++)
			{
				var mapUnit = circleMap.mapUnits[startIndex];
				startIndex++;
				if (startIndex >= circleMap.mapUnits.Count)
				{
					startIndex = 0;
				}
				if (!mapUnit.tile.HasCharacter())
				{
					return mapUnit.tile;
				}
			}

			return null;
		}

		public void SetCharacterBase(CharacterBase character)
		{
			charaBase = character;
		}

		private void OnClick(GameObject go, PointerEventData eventData)
		{
			// Only left-button events reach the click callback.
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}

			if (onTileUnitClick != null)
			{
				onTileUnitClick(this);
			}
		}

		private void OnEnter(GameObject go, PointerEventData eventData)
		{
			if (onTileUnitEnter != null)
			{
				onTileUnitEnter(this);
			}
		}

		private void OnExit(GameObject go, PointerEventData eventData)
		{
			if (onTileUnitExit != null)
			{
				onTileUnitExit(this);
			}
		}

		public bool CanStay()
		{
			// Only a character blocks standing here; items and traps do not.
			if (charaBase != null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 判断是否可以推动角色
		/// </summary>
		/// <param name="direct"></param>
		/// <param name="pushToTile"></param>
		/// <returns></returns>
		public bool CanPushToTile(HexDirect direct, out TileUnit pushToTile)
		{
			// pushToTile is assigned even when false is returned, so callers can inspect an
			// occupied target; it is null only at the edge.
			pushToTile = GetNeighborTile(direct);
			if (pushToTile == null)
			{
				return false;
			}
			if (!pushToTile.CanStay())
			{
				return false;
			}
			return true;
		}

		public bool HasCharacter()
		{
			if (charaBase != null)
			{
				return true;
			}

			return false;
		}

		public bool IsBorder(HexDirect direct)
		{
			var neighborTile = GetNeighborTile(direct);
			if(neighborTile == null)
			{
				return true;
			}

			return false;
		}

		public bool IsCloseBorder(int distance = 0)
		{
			// Checks each direction for an edge within distance + 1 steps: distance 0 means any
			// missing neighbour, and distance 1 also finds an edge two steps away.
			foreach(HexDirect direct in Enum.GetValues(typeof(HexDirect)))
			{
				var tempTile = GetNeighborTile(direct);
				if (tempTile == null)
				{
					return true;
				}
				for(int i =0; i< distance; i++)
				{
					tempTile = tempTile.GetNeighborTile(direct);
					if (tempTile == null)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// 邻居角色是否拥有“无视击退”的flag
		/// </summary>
		/// <param name="direct"></param>
		/// <returns></returns>
		public bool IsIgnorePushAtNeighbor(HexDirect direct)
		{
			// An empty or missing neighbour returns false, so only a present character's
			// IgnorePush flag counts.
			var neighborTile = GetNeighborTile(direct);
			if(neighborTile == null)
			{
				return false;
			}
			if(neighborTile.charaBase == null)
			{
				return false;
			}
			return neighborTile.charaBase.usingCharaFlags.HasFlag(CharacterFlagType.IgnorePush);
		}

		public bool HasNoCharacterNeighborTile(HexDirect direct)
		{
			// Returns false at the edge, so true means a tile exists in that direction and is
			// empty.
			var neighborTile = GetNeighborTile(direct);
			if(neighborTile == null)
			{
				return false;
			}

			return (neighborTile.charaBase == null);
		}

		public bool HasAnyCharacterInNeighbors()
		{
			foreach (var neighbor in neighborTiles)
			{
				if (neighbor == null)
				{
					continue;
				}

				if (neighbor.charaBase != null)
				{
					return true;
				}
			}

			return false;
		}

		public Dictionary<HexDirect, TileUnit> GetThreeDirectTiles(HexDirect direct)
		{
			// Collects the given direction and its two adjacent directions, e.g. RIGHT yields
			// TOP_RIGHT, RIGHT and BOTTOM_RIGHT. Missing neighbours appear as null values rather
			// than absent keys.
			var tiles = new Dictionary<HexDirect, TileUnit>();

			switch (direct)
			{
				case HexDirect.TOP_RIGHT:
					{
						AddToDictionary(tiles, HexDirect.TOP_LEFT);
						AddToDictionary(tiles, HexDirect.TOP_RIGHT);
						AddToDictionary(tiles, HexDirect.RIGHT);
						break;
					}

				case HexDirect.RIGHT:
					{
						AddToDictionary(tiles, HexDirect.TOP_RIGHT);
						AddToDictionary(tiles, HexDirect.RIGHT);
						AddToDictionary(tiles, HexDirect.BOTTOM_RIGHT);
						break;
					}

				case HexDirect.BOTTOM_RIGHT:
					{
						AddToDictionary(tiles, HexDirect.RIGHT);
						AddToDictionary(tiles, HexDirect.BOTTOM_RIGHT);
						AddToDictionary(tiles, HexDirect.BOTTOM_LEFT);
						break;
					}

				case HexDirect.BOTTOM_LEFT:
					{
						AddToDictionary(tiles, HexDirect.BOTTOM_RIGHT);
						AddToDictionary(tiles, HexDirect.BOTTOM_LEFT);
						AddToDictionary(tiles, HexDirect.LEFT);
						break;
					}

				case HexDirect.LEFT:
					{
						AddToDictionary(tiles, HexDirect.BOTTOM_LEFT);
						AddToDictionary(tiles, HexDirect.LEFT);
						AddToDictionary(tiles, HexDirect.TOP_LEFT);
						break;
					}

				case HexDirect.TOP_LEFT:
					{
						AddToDictionary(tiles, HexDirect.LEFT);
						AddToDictionary(tiles, HexDirect.TOP_LEFT);
						AddToDictionary(tiles, HexDirect.TOP_RIGHT);
						break;
					}
			}

			return tiles;
		}

		private void AddToDictionary(Dictionary<HexDirect, TileUnit> dic, HexDirect direct)
		{
			// Dictionary.Add throws on a repeated key; each case above passes three distinct
			// directions.
			dic.Add(direct, neighborTiles[(int)direct]);
		}

		public int GetHexDistance(TileUnit dstTile)
		{
			// Same cube distance as the static overload, measured from this tile.
			return GetHexDistance(this.hexPosition, dstTile.hexPosition);
		}

		public bool IsNeighborTile(TileUnit dstTile)
		{
			// A null dstTile matches any empty slot and returns true.
			for (int i = 0; i < neighborTiles.Length; i++)
			{
				if (neighborTiles[i] == dstTile)
				{
					return true;
				}
			}
			return false;
		}

		public void AddTileStatus(TileStatusType status, int keepRoundCnt)
		{
			// None is rejected because it carries no flag data.
			if( TileStatusType.None == status)
			{
				Debug.LogError("AddTileStatus fail, use  TileStatusType.None");
				return;
			}
			// Reapplying the same status extends it: Burn with 2 rounds left plus 3 more gives 5.
			// A different status replaces the current one along with its round count.
			if (tileStatus != null && tileStatus.status == status)
			{
				tileStatus.keepRoundCnt += keepRoundCnt;
				return;
			}

			CharacterFlagData tileFlagData = null;
			// Any status other than Curse and Burn reaches the constructor with null flag data.
			switch (status)
			{
				case TileStatusType.Curse:
					tileFlagData = _tileCtrl.curseFlagData;
					break;
				case TileStatusType.Burn:
					tileFlagData = _tileCtrl.burnFlagData;
					break;
			}

			tileStatus = new CharacterFlagDataOfTile(status, tileFlagData, keepRoundCnt);
		}

		public void UpdateKeepRoundOfCharacterFlags()
		{
			// Counts down one round per call and drops the status when it reaches zero, so a
			// status added with 1 round is gone after the first call. Particles keep playing until
			// UpdateVisualTileStatus runs.
			if (tileStatus == null)
			{
				return;
			}

			// 持续回合--
			tileStatus.keepRoundCnt -= 1;

			if (tileStatus.keepRoundCnt <= 0)
			{
				tileStatus = null;
			}
		}

		public void UpdateVisualTileStatus()
		{
			// Returns without touching the particles while _tileCtrl is unset.
			if (_tileCtrl == null)
			{
				Debug.LogWarning("[TileUnit] UpdateVisualTileStatus Fail, _tileCtrl is null");
				return;
			}

			if (tileStatus == null)
			{
				SetVisualType(TileStatusType.None);
				return;
			}

			// Skipping an unchanged status keeps SetVisualType from stopping and restarting
			// particles that are already playing.
			if (tileStatus.status == currentTileStatus)
			{
				return;
			}

			SetVisualType(tileStatus.status);
		}

		public void SetVisualType( TileStatusType setType)
		{
			currentTileStatus = setType;
			// Stop() without clearing lets particles already emitted fade out; Play(true) also
			// starts child systems.
			curseParticleSystem.Stop();
			burnParticleSystem.Stop();

			switch (currentTileStatus)
			{
				case TileStatusType.Curse:
					curseParticleSystem.Play(true);
					break;
				case TileStatusType.Burn:
					burnParticleSystem.Play(true);
					break;
				default:
					break;
			}
		}

		public void ResetTileStatus()
		{
			currentTileStatus = TileStatusType.None;
			tileStatus = null;
			// Unlike SetVisualType, StopEmittingAndClear removes live particles at once, and both
			// the logical and the shown status are reset together.
			curseParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
			burnParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}

		public bool HasItem()
		{
			return itemBase != null;
		}

		public bool HasTrap()
		{
			if (itemBase == null)
			{
				return false;
			}

			// Reads itemBase.card.data directly, so the item's card and its data must be set; only
			// CardType.Trap counts as a trap.
			if (itemBase.card.data.cardType != CardType.Trap)
			{
				return false;
			}
			return true;
		}

		public void AddItem(ItemBase item)
		{
			if (HasItem())
			{
				// A second item is refused with an error log, and the existing one is kept.
				Debug.LogError("[TileUnit] AddItem ERROR");
				return;
			}
			itemBase = item;
		}

		public void RemoveItem(ItemBase removeItem)
		{
			// Requests for any item other than the one held are ignored, so an old reference
			// cannot clear a newer item.
			if (itemBase != removeItem)
			{
				return;
			}
			itemBase = null;
		}

		public void UpdateItemView()
		{
			// Call after occupancy changes. An item under a character is hidden and marked by a
			// symbol star, an uncovered item is shown and its star returned, and an empty tile
			// returns any star it still holds.
			if (itemBase == null)
			{
				RecycleSymbolStar();
				return;
			}

			// 有人站在item上，隐藏item【最后处理】
			if (charaBase != null)
			{
				itemBase.HideView();
				ShowSymbolStar();
			}
			else
			{
				itemBase.ShowView();
				RecycleSymbolStar();
			}
		}

		private void ShowSymbolStar()
		{
			// Prevents a second star from being shown on the same tile.
			if (symbolStar != null)
			{
				return;
			}
			// The star is placed at this tile's world position through the shared symbol
			// controller.
			symbolStar = _tileCtrl.symbolCtrl.ShowSymbolStar(this.transform.position);
		}

		private void RecycleSymbolStar()
		{
			if (symbolStar == null)
			{
				return;
			}

			_tileCtrl.symbolCtrl.RecycleStarSymbolStar(symbolStar);
			symbolStar = null;
		}

		public void FreeSymbolStarRef()
		{
			// Forgets the star without returning it to symbolCtrl, so RecycleSymbolStar no longer
			// passes this object on, and ShowSymbolStar will request a new one.
			symbolStar = null;
		}

		#region IEquippableSlot
		bool IEquippableSlot.ContainsCard(Card card)
		{
			// Matches by reference against the card of the item on this tile.
			if (itemBase == null)
			{
				return false;
			}
			return itemBase.card == card;
		}

		void IEquippableSlot.RemoveCard(Card card)
		{
			// The card argument is not consulted: whatever item the tile holds goes to the item
			// controller's RecycleUsingItem, and itemBase is not cleared here.
			onRemoveItemCallback(itemBase);
		}

		Card IEquippableSlot.GetCard()
		{
			if (itemBase == null)
			{
				return null;
			}
			return itemBase.card;
		}

		void IEquippableSlot.SetCard(Card card)
		{
			// The item returned by PutDownItem is discarded. The view is refreshed afterward so
			// that a character standing here hides the new item.
			onPutdownItemCallback(this, card);
			UpdateItemView();
		}

		bool IEquippableSlot.CanEquippable(Card card)
		{
			if (itemBase == null)
			{
				return true;
			}
			// Rejects only the card already on this tile; a different card is accepted even while
			// an item is present.
			return itemBase.card != card;
		}

		bool IEquippableSlot.IsTwoHandSlot()
		{
			return false;
		}

		bool IEquippableSlot.IsEquippingTwoHand()
		{
			if (itemBase == null)
			{
				return false;
			}
			// Returns the card's isRequireTwoHands, and false for a tile with no item or a
			// cardless item.
			Card tempCard = itemBase.card;
			if (tempCard == null)
			{
				return false;
			}
			return tempCard.isRequireTwoHands;
		}

		bool IEquippableSlot.IsUsedInRound(out EquippableCantSwapType type)
		{
			// Tiles never report being used in a round; type is assigned only because an out
			// parameter must be set.
			type = EquippableCantSwapType.Used;
			return false;
		}

		bool IEquippableSlot.IsEmptySlot()
		{
			if (itemBase == null)
			{
				return true;
			}
			// An item without a card also counts as an empty slot.
			return itemBase.card == null;
		}

		#endregion
	}
}
