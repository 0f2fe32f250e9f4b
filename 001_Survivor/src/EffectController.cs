/*
 * Holds the arena's effect pools and hands out or plays effects from them. Action effects come
 * either from serialized pools matched by enum name or from copies of prefabs made on demand and
 * kept in runtimePools; both go through PlayEffectObject, which uses an EffectItem when the object
 * has one. Damage numbers play straight from their pool, while shadows and throw objects are
 * handed to callers who then drive them. Init should run before the first hit so the red mask
 * starts transparent, and the roar is created once, played and stopped as needed, then destroyed
 * by FreeRoarEffect.
 */
using System.Collections.Generic;
using DG.Tweening;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Spawns the world-space effects of a fight: pooled action effects, effects instantiated
    /// on play from prefabs, damage numbers, ground shadows, thrown objects and the final boss
    /// roar.
    /// </summary>
    public class EffectController : MonoBehaviour
    {
        [SerializeField] public ThrowCoinEffectController throwCoinEffCtrl;

        /// <summary>
        /// One pool per ActionEffect, found by its key (the enum name).
        /// </summary>
        [SerializeField] private ObjectPoolPair[] actionEffPools;

        [SerializeField] private ObjectPool damageNumberPool;
        [SerializeField] private ObjectPool shadowPool;
        [SerializeField] private ObjectPool throwObjPool;

        /// <summary>
        /// Red flash over the arena when the hero is hurt.
        /// </summary>
        [SerializeField] private SpriteRenderer underAttackMask;
        [SerializeField] private float underAttackAlpha = 0.35f;
        [SerializeField] private float underAttackDuration = 0.4f;

        [SerializeField] private GameObject roarEffectPrefab;

        private UIRootController uiRootCtrl;

        /// <summary>
        /// Copies made from prefabs on play (IOP), kept per prefab and reused once inactive.
        /// </summary>
        private Dictionary<GameObject, List<GameObject>> runtimePools = new Dictionary<GameObject, List<GameObject>>();

        private RoarEffectController roarEffCtrl;
        private Tweener roarTweener;

        #region Init
        public void Init(UIRootController uiRootCtrl)
        {
            this.uiRootCtrl = uiRootCtrl;

            // The mask starts fully transparent, keeping its colour, so it only shows while
            // ShowUnderAttackEffect fades it.
            if (this.underAttackMask != null)
            {
                Color color = this.underAttackMask.color;
                color.a = 0f;
                this.underAttackMask.color = color;
            }
        }
        #endregion

        #region Action Effects
        public void PlayActionEffect(ActionEffect actionEffect, Vector3 worldPos)
        {
            // A zero direction makes EffectItem skip its mirroring, so the effect keeps whatever
            // facing it last had.
            PlayActionEffect(actionEffect, worldPos, Vector3.zero);
        }

        public void PlayActionEffect(ActionEffect actionEffect, Vector3 worldPos, Vector3 direct)
        {
            ObjectPool pool = GetActionEffectPool(actionEffect);
            // A missing pool only logs a warning and plays nothing, so the fight goes on without
            // the effect.
            if (pool == null)
            {
                Debug.LogWarning("[EffectController] PlayActionEffect fail, no pool: " + actionEffect.ToString());
                return;
            }

            GameObject obj = pool.GetPoolObject();
            PlayEffectObject(obj, worldPos, direct);
        }

        private ObjectPool GetActionEffectPool(ActionEffect actionEffect)
        {
            if (this.actionEffPools == null)
            {
                return null;
            }

            // Linear search by the enum's name; the first pair with a matching key wins, so a
            // duplicated key hides later pairs.
            string key = actionEffect.ToString();
            for (int i = 0; i < this.actionEffPools.Length; i++)
            {
                var pair = this.actionEffPools[i];
                if (pair != null && pair.key == key)
                {
                    return pair.objPool;
                }
            }
            return null;
        }

        /// <summary>
        /// Plays every template at the same place. The copies are made the first time and reused
        /// later; RecycleAllRuntimePools switches them all off.
        /// </summary>
        public void PlayActionEffectIOP(GameObject[] templates, Vector3 worldPos, Vector3 direct)
        {
            if (templates == null)
            {
                return;
            }

            for (int i = 0; i < templates.Length; i++)
            {
                GameObject template = templates[i];
                if (template == null)
                {
                    continue;
                }

                // The same template played again while its first copy is still active gets a
                // second copy, so overlapping hits each show.
                GameObject obj = GetRuntimePoolObject(template);
                PlayEffectObject(obj, worldPos, direct);
            }
        }

        private GameObject GetRuntimePoolObject(GameObject template)
        {
            List<GameObject> objs;
            // The prefab object itself is the key, so different templates never share copies.
            if (!this.runtimePools.TryGetValue(template, out objs))
            {
                objs = new List<GameObject>();
                this.runtimePools.Add(template, objs);
            }

            // Destroyed copies are dropped; the first inactive one is reused.
            objs.RemoveAll(o => o == null);
            GameObject obj = objs.Find(o => !o.activeSelf);
            if (obj == null)
            {
                // New copies are parented under this controller, so they are destroyed along with
                // it.
                obj = Instantiate(template, this.transform);
                objs.Add(obj);
            }
            return obj;
        }

        private void PlayEffectObject(GameObject obj, Vector3 worldPos, Vector3 direct)
        {
            if (obj == null)
            {
                return;
            }

            // With an EffectItem, Play handles activation, position, mirroring and life time;
            // without one only position and activation are set and the direction is ignored.
            EffectItem effItem = obj.GetComponent<EffectItem>();
            if (effItem != null)
            {
                effItem.Play(worldPos, direct);
                return;
            }

            // Effects without an EffectItem switch themselves off (e.g. AutoDisableOnAniEnd).
            obj.transform.position = worldPos;
            obj.SetActive(true);
        }

        public void RecycleAllRuntimePools()
        {
            // Copies are switched off, not destroyed, so later plays reuse them without
            // instantiating again.
            foreach (var objs in this.runtimePools.Values)
            {
                for (int i = 0; i < objs.Count; i++)
                {
                    if (objs[i] != null)
                    {
                        objs[i].SetActive(false);
                    }
                }
            }
        }
        #endregion

        #region Numbers
        public void PlayDamageNumber(int dmg, Vector3 worldPos)
        {
            // Plain hits use the under-attack colour; lost block uses its own colour through the
            // same path.
            PlayDamageNumber(dmg, worldPos, GameColorData.instance.DMG_NUMBER_UNDERATTACk);
        }

        /// <summary>
        /// The number jumps to a random side so several hits on one target do not overlap.
        /// </summary>
        public void PlayDamageNumber(int dmg, Vector3 worldPos, Color color)
        {
            // When the pool gives back null, no number is shown for this hit.
            DamageNumber dmgNumber = this.damageNumberPool.GetPoolObject<DamageNumber>();
            if (dmgNumber == null)
            {
                return;
            }

            // The integer Random.Range excludes its upper bound, so this is 0 or 1 with even odds,
            // mapped to -1 or +1.
            float direction = Random.Range(0, 2) == 0 ? -1f : 1f;
            dmgNumber.Play(dmg, worldPos, direction, color);
        }

        public void PlayLostBlockNumber(int lostBlock, Vector3 worldPos)
        {
            // Lost block reuses the damage number pool and motion; only the colour differs.
            PlayDamageNumber(lostBlock, worldPos, GameColorData.instance.DMG_NUMBER_BLOCKLOST);
        }

        public void ShowUnderAttackEffect()
        {
            if (this.underAttackMask == null)
            {
                return;
            }

            // Killing the running fade first makes a new hit restart the flash: a hit 0.2s into a
            // 0.4s fade jumps back to 0.35 alpha and fades for a full 0.4s again.
            DOTween.Kill(this.underAttackMask);
            Color color = this.underAttackMask.color;
            color.a = this.underAttackAlpha;
            this.underAttackMask.color = color;
            this.underAttackMask.DOFade(0f, this.underAttackDuration);
        }
        #endregion

        #region Shadows
        public EffectShadowItem GetShadowEffect()
        {
            // The caller keeps the shadow until it is handed back through RecycleShadowEffect, or
            // all are taken back at once by RecycleAllShadowEffect.
            return this.shadowPool.GetPoolObject<EffectShadowItem>();
        }

        public void RecycleShadowEffect(EffectShadowItem shadowItem)
        {
            // A null shadow is ignored so callers can recycle without checking.
            if (shadowItem == null)
            {
                return;
            }
            this.shadowPool.RecyclePoolObject(shadowItem.gameObject);
        }

        public void RecycleAllShadowEffect()
        {
            this.shadowPool.RecycleAllPoolObjects();
        }
        #endregion

        #region Throw Objects
        public EffectThrowItem GetThrowObj()
        {
            // The caller positions and moves the item and calls its Disable when it lands;
            // RecycleAllThrowObjects takes every one back.
            return this.throwObjPool.GetPoolObject<EffectThrowItem>();
        }

        public void RecycleAllThrowObjects()
        {
            this.throwObjPool.RecycleAllPoolObjects();
        }
        #endregion

        #region Roar
        public void CreateRoarEffect()
        {
            // Only one roar controller is kept; later calls reuse the first until FreeRoarEffect
            // clears it.
            if (this.roarEffCtrl != null)
            {
                return;
            }

            GameObject obj = Instantiate(this.roarEffectPrefab, this.transform);
            this.roarEffCtrl = obj.GetComponent<RoarEffectController>();
        }

        public void PlayRoarEffect()
        {
            // Playing before CreateRoarEffect does nothing.
            if (this.roarEffCtrl == null)
            {
                return;
            }

            // The roar tween loops forever, so it is kept to be killed on Stop.
            this.roarTweener = this.roarEffCtrl.Play();
        }

        /// <summary>
        /// Stop keeps the controller so the roar can be played again later.
        /// </summary>
        public void StopRoarEffect()
        {
            if (this.roarEffCtrl == null)
            {
                return;
            }

            if (this.roarTweener != null)
            {
                // The looping tween is killed before Stop so no loop keeps running on the stopped
                // effect.
                this.roarTweener.Kill();
                this.roarTweener = null;
            }
            this.roarEffCtrl.Stop();
        }

        public void FreeRoarEffect()
        {
            // The tween is killed even if the controller is already gone, then the object is
            // destroyed so the next CreateRoarEffect instantiates a fresh one.
            if (this.roarTweener != null)
            {
                this.roarTweener.Kill();
                this.roarTweener = null;
            }

            if (this.roarEffCtrl != null)
            {
                Destroy(this.roarEffCtrl.gameObject);
                this.roarEffCtrl = null;
            }
        }
        #endregion
    }
}
