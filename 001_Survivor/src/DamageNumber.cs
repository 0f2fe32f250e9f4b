/*
 * Shows one floating damage number. Play activates the object, writes the value into a sprite
 * number, then runs two DOTween sequences side by side. mainSequence hops the digits sideways and
 * sets each digit Animator's level in turn, while fadeSequence fades every digit sprite in, holds
 * it, and fades it out. When the fade completes, Stop deactivates the object, so the fade timing
 * decides how long the number stays visible. Both sequences ignore Time.timeScale.
 */
using UnityEngine;
using DG.Tweening;
using DrabeVan;

namespace Survivor
{
    public class DamageNumber : MonoBehaviour
    {
        [SerializeField]
        private SpriteNumber spriteNumber = default;
        [SerializeField]
        private Animator[] numAnims = default;
        [SerializeField]
        private SpriteRenderer[] numSpriteRenderers = default;
        [SerializeField]
        private float animDuration = 0.08f;
        [SerializeField]
        private float fadeInTime = 0.25f;
        [SerializeField]
        private float startFadeTime = 0.25f;
        [SerializeField]
        private float fadeOutTime = 0.25f;
        [MinMaxRange(0.1f, 3f)]
        public RangedFloat jumpDis;
        [MinMaxRange(0.1f, 3f)]
        public RangedFloat jumpPower;
        public float jumpDuration = 1f;
        public AnimationCurve jumpCurve;

        Sequence mainSequence;
        Sequence fadeSequence;
        const string ANI_KEY_LV = "Lv";

        /// <summary>
        /// direction scales the hop distance along x, so -1 jumps left and +1 jumps right.
        /// </summary>
        public void Play(int dmgNumber, Vector3 spawnPos, float direction, Color numColor)
        {
            // 先顯示傷害數字的gameObject
            gameObject.SetActive(true);
            gameObject.transform.position = spawnPos;

            // ---------------------------
            // 依照傷害的值設定anim
            spriteNumber.SetNum(dmgNumber, false);
            spriteNumber.SetAnchorCenter();
            spriteNumber.SetColor(numColor);

            int dmgLevel = 0;
            if (dmgNumber >= ConstValue.DAMAGE_NUMBER_LV2_FLOOR) { dmgLevel = 2; }
            else if (dmgNumber >= ConstValue.DAMAGE_NUMBER_LV1_FLOOR) { dmgLevel = 1; }

            // 檢查是否要把第一個格子關掉
            int startIdx = 3;
            // startIdx is the first digit Animator that gets a level. For example, 42 gives 4.2 >
            // 1 and startIdx 2, 150 gives 1.5 > 1 and startIdx 1, and 7 keeps startIdx 3.
            if (dmgNumber * 0.001f > 1f) { startIdx = 0; }
            if (dmgNumber * 0.01f > 1f) { startIdx = 1; }
            else if (dmgNumber * 0.1f > 1f) { startIdx = 2; }
            // ---------------------------          

            // 播放jump的tween
            mainSequence.Kill();
            // The previous sequence is killed first, so reusing a number while it is still showing
            // does not run two jumps on one transform.
            mainSequence = DOTween.Sequence();
            mainSequence.SetUpdate(true);

            // 重設數字
            for (int idx = 0; idx < numAnims.Length; idx++)
            {
                // Returns every digit Animator to its default state, clearing the level set by the
                // previous Play.
                numAnims[idx].Rebind();
            }

            // 決定hop的距離以及hop的高度
            var jumpDisRand = UnityEngine.Random.Range(jumpDis.minValue, jumpDis.maxValue);
            var jumpPowerRand = UnityEngine.Random.Range(jumpPower.minValue, jumpPower.maxValue);

            // 歸點，避免只有起點變更
            spriteNumber.transform.localPosition = Vector3.zero;
            // 開始播放Tween數字(包含noral dmg與crit dmg)
            var finalPos = new Vector3(jumpDisRand * direction, 0f, 0f);
            // Append returns the Sequence, so SetEase applies jumpCurve to the whole mainSequence,
            // not only to the jump tween.
            mainSequence.Append(spriteNumber.transform.DOLocalJump(finalPos, jumpPowerRand,
                 1, jumpDuration)).SetEase(jumpCurve);
            for (int idx = startIdx, k = 0; idx < numAnims.Length; idx++)
            {
                // numAni is declared inside the loop, so each callback captures its own Animator.
                // With startIdx 2 and animDuration 0.08, digits 2 and 3 fire at 0 s and 0.08 s.
                var numAni = numAnims[idx];
                var aniStartTime = k * animDuration;
                mainSequence.InsertCallback(aniStartTime, () =>
                {
                    numAni.SetInteger(ANI_KEY_LV, dmgLevel);
                });

                k++;
            }
            mainSequence.Play();

            // 獨立的sprite淡入淡出
            for (int i = 0; i < numSpriteRenderers.Length; i++)
            {
                var numSpriteR = numSpriteRenderers[i];
                // Color is a struct, so it is copied, given alpha 0 and written back, which makes
                // the fade-in start from invisible.
                var color = numSpriteR.color;
                color.a = 0f;
                numSpriteR.color = color;
            }

            fadeSequence.Kill();
            fadeSequence = DOTween.Sequence();
            fadeSequence.SetUpdate(true);

            FadeSprite(fadeSequence, 1f, fadeInTime);
            fadeSequence.AppendInterval(startFadeTime);
            FadeSprite(fadeSequence, 0f, fadeOutTime);
            // Fade-in, hold and fade-out run back to back, 0.75 s with the serialized defaults,
            // before Stop hides the object.
            fadeSequence.OnComplete(Stop);
            fadeSequence.Play();
        }

        void Stop()
        {
            gameObject.SetActive(false);
            mainSequence = null;
            fadeSequence = null;
        }

        /// <summary>it will fade all aniSprites</summary>
        public void FadeSprite(Sequence seq, float fade, float duration)
        {
            // The first renderer's tween is appended and the rest are joined, so all sprites fade
            // together as a single step of the sequence.
            for (int i = 0; i < numSpriteRenderers.Length; i++)
            {
                var numSpriteR = numSpriteRenderers[i];
                if (i == 0)
                {
                    seq.Append(numSpriteR.DOFade(fade, duration));
                }
                else
                {
                    seq.Join(numSpriteR.DOFade(fade, duration));
                }
            }
        }

        /// <summary>播放後想辦法檢查數值是否正常，是否沒有被歸零</summary>
        public void Test()
        {
            // Integer Random.Range excludes its maximum, so rand is 0 to 2 and the damage ranges
            // are 1–8, 10–98 and 100–998. Mathf.Sign gives -1 or +1 for the direction.
            int rand = UnityEngine.Random.Range(0, 3);
            switch (rand)
            {
                case 0:
                    Play(UnityEngine.Random.Range(1, 9), Vector3.zero, Mathf.Sign(UnityEngine.Random.value - 0.5f),
                        Color.red); break;
                case 1:
                    Play(UnityEngine.Random.Range(10, 99), Vector3.zero, Mathf.Sign(UnityEngine.Random.value - 0.5f),
                        Color.red); break;
                case 2:
                    Play(UnityEngine.Random.Range(100, 999), Vector3.zero, Mathf.Sign(UnityEngine.Random.value - 0.5f),
                        Color.red); break;
            }
        }

        /// <summary>播放後想辦法檢查數值是否正常，是否沒有被歸零</summary>
        public void Test(int testNumber)
        {
            Play(testNumber, Vector3.zero, Mathf.Sign(UnityEngine.Random.value - 0.5f), Color.red);
        }
    }
}
