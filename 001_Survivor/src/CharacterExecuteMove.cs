/*
 * Moves characters across hex tiles. Each public Execute or AI method first sets the character's
 * logical tile with ResetLocationTile, then builds a paused DOTween sequence or a coroutine that
 * animates the change. It hands that animation to the VisualActionsCommand along with a wait time
 * and a wait rate. A walk stops at the first trap tile after the start. Swap and pull shake the
 * target, slide it, then run balance-loss and death processing from the shared attack system.
 * Jumps and the boss entry are coroutines that squash and stretch the view, move a shadow effect,
 * and refresh tile item views at takeoff and landing.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Survivor
{
	public class CharacterExecuteMove
	{
		/// <summary>
		/// Owning system; the audio, effect, camera, attack and gameplay controllers are all
		/// reached through it, so it must be set before any other call.
		/// </summary>
		CharacterExecuteSystem rootSys;
		AudioController audioCtrl { get { return rootSys.audioCtrl; } }
		EffectController effectCtrl { get { return rootSys.effectCtrl; } }

		public CharacterExecuteMove(CharacterExecuteSystem rootSystem)
		{
			this.rootSys = rootSystem;
		}

		/// <summary>
		/// The logical move happens before any animation: the character's tile is set to the last
		/// tile of the trap-cut path, so game logic sees the new tile while the visual catches up
		/// later. Returns that tile, or null for an empty path. Example: path [A, B, C] with a trap
		/// on B gives the path [A, B], and B is returned.
		/// </summary>
		public TileUnit ExecuteMove(VisualActionsCommand visualCmd, CharacterBase srcChar, List<TileUnit> path, float duration = 0.4f, CommandWaitRate cmdWaitRate = CommandWaitRate.Short)
		{
			if (path == null || path.Count == 0)
			{
				Debug.LogError("[CharacterExecuteMove] ExecuteMove path is null");
				return null;
			}

			var passPathList = GetPathByTrap(path);

			var moveToTile = passPathList.Last();

			srcChar.ResetLocationTile(moveToTile);

			// visial
			Sequence visualSq = VisualMoveTo(srcChar, duration, passPathList.ToArray());
			visualCmd.Add(rootSys.WaitForPlaySequence(visualSq), duration, cmdWaitRate);

			return moveToTile;
		}

		/// <summary>
		/// Copies the path up to and including the first trap tile after index 0. The start tile is
		/// kept even if it holds a trap, since the character already stands there. With no trap the
		/// whole path is returned.
		/// </summary>
		List<TileUnit> GetPathByTrap(List<TileUnit> path)
		{
			List<TileUnit> result = new List<TileUnit>();
			for (int i = 0; i < path.Count; i++)
			{
				TileUnit tileUnit = path[i];
				result.Add(tileUnit);
				if (i == 0) continue; // 0 is src tile, is not trap

				if (tileUnit.HasTrap())
				{
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Builds a paused sequence that steps the character through the tiles in order, with
		/// linear tweens of equal length. path[0] is the start and is never tweened to. OnStart
		/// snaps to the start tile and OnKill snaps to the last tile, so the final position is
		/// exact even if the tweens stop short.
		/// </summary>
		Sequence VisualMoveTo(CharacterBase srcChar, float duration, params TileUnit[] path)
		{
			if (path == null || path.Length == 0)
			{
				Debug.LogError("[CharacterExecuteMove] VisualProcessMoveTo ERROR: " + srcChar.name, srcChar);
				return null;
			}

			// calc move to some tile duration
			int moveCnt = (path.Length - 1);
			if (moveCnt <= 0) moveCnt = 1; // 除數不能為 0 _(:3 」∠)_ 

			// Example: 5 tiles and a duration of 0.4 give 4 segments of 0.1 s each.
			float moveToNextTileDuration = duration / moveCnt;

			TileUnit srcTile = path[0];
			TileUnit dstTile = path[path.Length - 1];
			var sq = DOTween.Sequence();
			// The OutQuart ease applies to the whole chain of linear steps, so the walk starts
			// fast and slows toward the last tile.
			sq.Pause().SetEase(Ease.OutQuart)
				.OnStart(() =>
				{
					srcTile.UpdateItemView(); // update AiType to ShowPre..
					srcChar.SetPostion(srcTile);
					// The sorting layer is taken from the destination tile at the start, so the
					// character is drawn for where it will end up for the whole walk.
					srcChar.SetViewSortingLayer(dstTile);
					srcChar.PlayRunDustEffect();
				});

			for (int i = 1; i < path.Length; i++)
			{
				var nextTile = path[i];
				sq.Append(
					srcChar.transform.DOMove(nextTile.transform.position, moveToNextTileDuration)
						.SetEase(Ease.Linear));
			}

			sq.OnKill(() =>
			{
				dstTile.UpdateItemView(); // update AiType by trigger trap
				srcChar.SetPostion(dstTile);
				srcChar.StopRunDustEffect();
			});

			return sq;
		}

		/// <summary>
		/// Exchanges the tiles of srcChar and the character on dstTile. dstChar is used without a
		/// null check, so dstTile must hold a character. Both logical tiles update first. The
		/// visual then plays in order: srcChar slides in (0.125 s), the action sound plays, the
		/// displaced character shakes (0.2 s) and then slides to the old tile (0.25 s). The result
		/// is created with no executer.
		/// </summary>
		public void ExecuteSwap(VisualActionsCommand visualCmd, CharacterBase srcChar, TileUnit dstTile, ActionVisual actVisual)
		{
			var srcTile = srcChar.locationTile;
			var dstChar = dstTile.charaBase;

			var execResult = new CharacterExecuteResult(null);

			srcChar.ResetLocationTile(dstTile);
			dstChar.ResetLocationTile(srcTile);

			var sq = DOTween.Sequence();
			sq.Pause();

			sq.Append(VisualMoveTo(srcChar, 0.125f, srcTile, dstTile));
			sq.AppendCallback(() =>
			{
				dstChar.HideAIAttackMaps();
				audioCtrl.PlaySFX(actVisual.actionSFX);
			});

			var dstCharView = dstChar.view;
			sq.Append(dstCharView.transform.DOShakePosition(0.2f, 0.2f, 30).SetRelative(true));
			sq.Append(VisualMoveTo(dstChar, 0.25f, dstTile, srcTile));

			// Balance loss is appended before death processing, so DeadProcessBy sees whatever
			// TryDoLoseBalance wrote into execResult.
			rootSys.attack.TryDoLoseBalance(dstChar, sq, ref execResult);
			rootSys.attack.DeadProcessBy(execResult, sq);

			visualCmd.Add(rootSys.WaitForPlaySequence(sq), 0.8f, CommandWaitRate.Normal);
		}

		/// <summary>
		/// Pulls the character on dstTile one step toward srcChar, onto the free tile
		/// GetPullTileUnit finds. If there is no such tile, nothing happens. The puller never
		/// moves; only the target's logical tile is reset before its shake-and-slide sequence.
		/// </summary>
		public void ExecutePull(VisualActionsCommand visualCmd, CharacterBase srcChar, TileUnit dstTile, ActionVisual actVisual)
		{
			var srcTile = srcChar.locationTile;
			var dstChar = dstTile.charaBase;

			var pullToTile = GetPullTileUnit(srcTile, dstTile);
			if (pullToTile == null || pullToTile.charaBase != null)
			{
				Debug.LogWarning("[ExecutePull] fail, pullToTile is null or still has Character");
				return;
			}

			var execResult = new CharacterExecuteResult(null);

			dstChar.ResetLocationTile(pullToTile);

			// visual
			Sequence sq = DOTween.Sequence();
			sq.Pause();

			CharacterView dstView = dstChar.view;
			sq.AppendCallback(() =>
			{
				dstChar.HideAIAttackMaps();
				audioCtrl.PlaySFX(actVisual.actionSFX);
			});

			sq.Append(dstView.transform.DOShakePosition(0.2f, 0.2f, 30).SetRelative(true));
			sq.Append(VisualMoveTo(dstChar, 0.25f, dstTile, pullToTile));

			rootSys.attack.TryDoLoseBalance(dstChar, sq, ref execResult);
			rootSys.attack.DeadProcessBy(execResult, sq);
			visualCmd.Add(rootSys.WaitForPlaySequence(sq), 0.5f, CommandWaitRate.Normal);
		}

		/// <summary>
		/// Takes the neighbor of srcTile on the side facing dstTile and requires it to be empty. It
		/// then passes dstTile, that neighbor and the reverse direction to
		/// GetDirectTilesByCheckTrap, and the tile that returns must also be empty. Returns null if
		/// the two tiles share no hex direction or any candidate is occupied. path is passed on to
		/// that helper unchanged.
		/// </summary>
		public TileUnit GetPullTileUnit(TileUnit srcTile, TileUnit dstTile, List<TileUnit> path = null)
		{
			HexDirect? dir = TileUnit.GetTileDeltaHexDirect(srcTile, dstTile);
			if (!dir.HasValue)
			{
				Debug.Log("[GetPullTileUnit] fail, dir is null");
				return null;
			}

			var pullToTile = srcTile.GetNeighborTile(dir.Value);
			if (pullToTile == null || pullToTile.charaBase != null)
			{
				Debug.LogWarning("[GetPullTileUnit] fail, pullToTile is null or still has Character");
				return null;
			}

			HexDirect negativeDir = TileUnit.GetNegativeHexDirect(dir.Value);
			pullToTile = TileUnit.GetDirectTilesByCheckTrap(dstTile, pullToTile, negativeDir, path);
			if (pullToTile == null || pullToTile.charaBase != null)
			{
				Debug.LogWarning("[GetPullTileUnit] fail, by Trap is null or still has Character");
				return null;
			}
			return pullToTile;
		}

		/// <summary>
		/// Moves srcChar itself, not the target, in the direction of dstTile to the tile
		/// GetPullToBorderTileUnit returns, and aborts when that tile is missing or occupied. No
		/// balance or death processing runs here.
		/// </summary>
		public void ExecutePullToBorder(VisualActionsCommand visualCmd, CharacterBase srcChar, TileUnit dstTile, ActionVisual actVisual)
		{
			var srcTile = srcChar.locationTile;

			var pullToBorderTile = GetPullToBorderTileUnit(srcTile, dstTile);
			if (pullToBorderTile == null || pullToBorderTile.charaBase != null)
			{
				Debug.LogWarning("[ExecutePullToBorder] fail, pullToTile is null or still has Character");
				return;
			}

			srcChar.ResetLocationTile(pullToBorderTile);

			// visual
			Sequence sq = DOTween.Sequence();
			sq.Pause();

			sq.AppendCallback(() =>
			{
				audioCtrl.PlaySFX(actVisual.actionSFX);
			});
			sq.Append(srcChar.transform.DOShakePosition(0.2f, 0.2f, 30).SetRelative(true));

			sq.Append(VisualMoveTo(srcChar, 0.25f, srcTile, pullToBorderTile));

			visualCmd.Add(rootSys.WaitForPlaySequence(sq), 0.5f, CommandWaitRate.Normal);
		}

		/// <summary>
		/// Returns whatever GetDirectTilesByCheckTrap gives for srcTile and dstTile in their shared
		/// direction; occupancy is checked by the caller, not here.
		/// </summary>
		public TileUnit GetPullToBorderTileUnit(TileUnit srcTile, TileUnit dstTile, List<TileUnit> path = null)
		{
			HexDirect? dir = TileUnit.GetTileDeltaHexDirect(srcTile, dstTile);
			if (!dir.HasValue)
			{
				Debug.Log("[GetPullToBorderTileUnit] fail, dir is null");
				return null;
			}

			var pullToBorderTile = TileUnit.GetDirectTilesByCheckTrap(srcTile, dstTile, dir.Value, path);
			return pullToBorderTile;
		}

		/// <summary>
		/// Coroutine lasting duration seconds: a 0.1 s crouch, then a single-bounce jump over the
		/// remaining time, then a landing squash. A shadow effect moves alongside on the same
		/// curve. duration must exceed 0.1, or the jump time is zero or negative. It changes no
		/// logical tile.
		/// </summary>
		public IEnumerator VisualJumpTo(CharacterBase srcChar, TileUnit srcTile, TileUnit dstTile, float duration, float powerOfJump, AnimationCurve curveOfJump)
		{
			var view = srcChar.view;
			float readyJumpDuration = 0.10f;
			view.transform.DOScaleY(0.7f, readyJumpDuration);

			yield return new WaitForSeconds(readyJumpDuration);

			srcTile.UpdateItemView(); // update AiType to ShowPre..
			view.transform.DOScaleY(1.1f, 0.1f);
			srcChar.SetViewSortingLayer(dstTile);

			float jumpDuration = duration - readyJumpDuration;
			srcChar.transform.DOJump(dstTile.transform.position, powerOfJump, 1, jumpDuration).SetEase(curveOfJump);
			srcChar.HideShadow();
			effectCtrl.GetShadowEffect().PlayMove(ShadowType.CharacterShadowNormal, effectCtrl, srcChar.GetShadowPos(), dstTile.transform.position, jumpDuration, false, curveOfJump);

			yield return new WaitForSeconds(jumpDuration);

			// Scale is reset to one first, so the From tween squashes from 0.5 back to exactly 1
			// whatever the takeoff stretch left behind.
			view.transform.localScale = Vector3.one;
			view.transform.DOScaleY(0.5f, readyJumpDuration).From();

			srcChar.SetPostion(dstTile);
			srcChar.ShowShadow();
			dstTile.UpdateItemView(); // update AiType by trigger trap
		}

		/// <summary>
		/// The logical tile updates at once, and the 1.35 s jump is queued with Wait rate. Example:
		/// the 0.15 s crouch in VisualBigJumpTo leaves 1.2 s of flight.
		/// </summary>
		public void AIExecuteBigJumpTo(VisualActionsCommand visualCmd, CharacterBase srcChar, TileUnit dstTile, float jumpPower)
		{
			// visual
			float duration = 1.35f;
			AnimationCurve curveOfJump = rootSys.bigJumpCurve;

			// logic
			TileUnit srcTile = srcChar.locationTile;
			srcChar.ResetLocationTile(dstTile);

			visualCmd.Add(VisualBigJumpTo(srcChar, srcTile, dstTile, duration, jumpPower, curveOfJump), duration, CommandWaitRate.Wait);
		}

		/// <summary>
		/// Same stages as VisualJumpTo, with a longer 0.15 s crouch and a bigger stretch. It adds
		/// takeoff and landing effects, a light camera shake at takeoff, a stronger one on landing,
		/// and a landing sound.
		/// </summary>
		public IEnumerator VisualBigJumpTo(CharacterBase srcChar, TileUnit srcTile, TileUnit dstTile, float duration, float powerOfJump, AnimationCurve curveOfJump)
		{
			var view = srcChar.view;
			float readyJumpDuration = 0.15f;
			view.transform.DOScaleY(0.7f, readyJumpDuration);

			yield return new WaitForSeconds(readyJumpDuration);

			effectCtrl.PlayActionEffect(ActionEffect.JumpEffect, srcTile.transform.position);
			srcTile.UpdateItemView(); // update AiType to ShowPre..
			view.transform.DOScaleY(1.2f, 0.15f);
			srcChar.SetViewSortingLayer(dstTile);

			float jumpDuration = duration - readyJumpDuration;
			rootSys.camCtrl.ShakeCam(0.2f, 0.2f);
			srcChar.transform.DOJump(dstTile.transform.position, powerOfJump, 1, jumpDuration).SetEase(curveOfJump);
			srcChar.HideShadow();
			effectCtrl.GetShadowEffect().PlayMove(ShadowType.CharacterShadowNormal, effectCtrl, srcChar.GetShadowPos(), dstTile.transform.position, jumpDuration, false, curveOfJump);

			yield return new WaitForSeconds(jumpDuration);
			view.transform.localScale = Vector3.one;
			view.transform.DOScaleY(0.5f, readyJumpDuration).From();
			rootSys.camCtrl.ShakeCam(0.4f, 0.4f);

			srcChar.SetPostion(dstTile);
			srcChar.ShowShadow();
			dstTile.UpdateItemView(); // update AiType by trigger trap

			effectCtrl.PlayActionEffect(ActionEffect.Landing, dstTile.transform.position);
			audioCtrl.PlaySFX(GameSFX.BigJumpEnd);
		}

		/// <summary>
		/// After a landing on dstTile, pushes every pushable character in a radius-1 circle around
		/// it. If originChar is given, that character is then pushed to a free tile as well. All
		/// pushes are joined, so they play in parallel. If nothing was pushed, nothing is queued.
		/// Otherwise deaths are processed, and any stun cards earned go to the hero's hand after
		/// the sequence.
		/// </summary>
		public void AIExecuteJumpEndAndPushOthers(VisualActionsCommand visualCmd, TileUnit dstTile, CharacterBase originChar = null)
		{
			var normalAtkMap = new AttackExecuteMap(dstTile, dstTile,
				new ExecuteArea(ExecuteAreaType.Circle, 1, 0));
			normalAtkMap.OrderBy(arg => arg.point);

			var execResult = new CharacterExecuteResult(null);

			// can_1: attack some to Push
			bool addedConfirmPlaySq = false;
			var sq = DOTween.Sequence();
			sq.Pause();
			foreach (MapUnit atkMap in normalAtkMap)
			{
				CharacterBase atker = atkMap.tile.charaBase;
				if (atker != null && atker.CanBePush())
				{
					var playPushSq = DOTween.Sequence();
					// pushToDirect is read with .Value, so every map unit holding a pushable
					// character must carry a push direction.
					rootSys.attack.Push(playPushSq, atker, atker.locationTile, atkMap.pushToDirect.Value, execResult);
					rootSys.attack.TryDoLoseBalance(atker, playPushSq, ref execResult);
					sq.Join(playPushSq);
					addedConfirmPlaySq = true;
				}
			}

			if (originChar != null)
			{
				List<HexDirect> hexDirectList = new List<HexDirect>()
				{
					HexDirect.BOTTOM_LEFT, HexDirect.BOTTOM_RIGHT,
					HexDirect.LEFT, HexDirect.RIGHT
				};
				TileUnit originTile = originChar.locationTile;

				TileUnit canPushDstTile = null;
				// Starts at a random index and wraps around, so each of the four directions is
				// tried once, in a random rotation. Example: rndIdx 2 tries LEFT, RIGHT,
				// BOTTOM_LEFT, then BOTTOM_RIGHT.
				int rndIdx = Random.Range(0, hexDirectList.Count);
				for (int i = 0; i < hexDirectList.Count; i++)
				{
					var direct = hexDirectList[rndIdx];
					rndIdx++;
					if (rndIdx >= hexDirectList.Count) rndIdx = 0;

					var nearbyTile = originTile.GetNeighborTile(direct);
					if (nearbyTile != null && nearbyTile.charaBase == null)
					{
						canPushDstTile = nearbyTile;
						break;
					}
				}

				if (canPushDstTile == null)
				{
					// This fallback is a free neighbor of the landing tile and may not border
					// originTile; then GetNeighborTileDirect gives no direction and no push is
					// added.
					canPushDstTile = dstTile.GetNoCharaRandomNeighborTile();
				}

				if (canPushDstTile != null)
				{
					HexDirect? dirToPush = originTile.GetNeighborTileDirect(canPushDstTile);
					if (dirToPush.HasValue)
					{
						var playPushSq = DOTween.Sequence();
						rootSys.attack.Push(playPushSq, originChar, originTile, dirToPush.Value, execResult);
						rootSys.attack.TryDoLoseBalance(originChar, playPushSq, ref execResult);
						sq.Join(playPushSq);
						addedConfirmPlaySq = true;
					}
				}
				else // it cause look like no react ... so transform will be another way ...
				{
					Debug.LogWarning("[AIExecuteJumpEndAndPushOthers] warning, no any tile for originChara");
					// The search widens to radius 6, and the character is placed there through
					// VisualPushTo instead of a push.
					canPushDstTile = dstTile.GetNoCharaRandomNeighborTile(radius : 6);

					originChar.ResetLocationTile(canPushDstTile);
					sq.Join(rootSys.attack.VisualPushTo(originChar, dstTile, canPushDstTile));
					addedConfirmPlaySq = true;
				}
			}

			if (!addedConfirmPlaySq) return;

			rootSys.attack.DeadProcessBy(execResult, sq);
			// The wait is the sequence's total duration, read after death processing has added to
			// sq.
			visualCmd.Add(rootSys.WaitForPlaySequence(sq), sq.Duration(), CommandWaitRate.Wait);

			// Stun cards from the pushes are queued after the push sequence with zero wait, with
			// the hero as the target.
			if (execResult != null && execResult.addStunCardCnt > 0)
			{
				var heroChar = rootSys.gamePlayCtrl.charaCtrl.GetHero();
				var addInfos = new AddCardInfos(rootSys.gamePlayCtrl.cardCtrl.AddStunCardToPlayer(execResult.addStunCardCnt));
				visualCmd.Add(rootSys.gamePlayCtrl.PlayAddCardsToHandProcess(addInfos, false, heroChar), 0, CommandWaitRate.Short);
			}
		}

		/// <summary>
		/// Places the boss at world height y = 8 above dstTile, which is an absolute height, not an
		/// offset from the tile, with its shadow hidden. A huge falling shadow grows for 2 s. The
		/// boss then drops in 0.1 s and lands with a squash, a camera shake, a landing effect and a
		/// sound. The logical tile is not changed here.
		/// </summary>
		public IEnumerator VisualFinalBossEnter(CharacterBase srcChar, TileUnit dstTile)
		{
			// vector3 offset
			Vector3 startCharPos = dstTile.transform.position;

			const float offsetY = 8f;
			startCharPos.y = offsetY;

			srcChar.transform.position = startCharPos;
			srcChar.HideShadow();
			srcChar.SetViewSortingLayer(dstTile);

			float duration = 2f;

			// visual
			var shadowEff = effectCtrl.GetShadowEffect();
			shadowEff.PlayFalldown(ShadowType.CharacterShadowHuge, dstTile.transform.position, duration);

			yield return new WaitForSeconds(duration);

			// boss drop from sky
			duration = 0.1f;
			srcChar.transform.DOMove(dstTile.transform.position, duration);

			yield return new WaitForSeconds(duration);

			effectCtrl.RecycleShadowEffect(shadowEff);
			var view = srcChar.view;
			view.transform.localScale = Vector3.one;
			view.transform.DOScaleY(0.5f, 0.15f).From();
			rootSys.camCtrl.ShakeCam(0.5f, 0.5f);

			srcChar.SetPostion(dstTile);
			srcChar.ShowShadow();
			dstTile.UpdateItemView(); // update AiType by trigger trap

			effectCtrl.PlayActionEffect(ActionEffect.Landing, dstTile.transform.position);
			audioCtrl.PlaySFX(GameSFX.BigJumpEnd);
		}
	}
}
