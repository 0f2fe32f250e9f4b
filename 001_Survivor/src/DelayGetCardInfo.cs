/*
 * Tracks particles flying toward card UI items. AddParticle records each particle's start point,
 * target and duration. FixedUpdateParticlePos moves every particle in a straight line toward a
 * point 2 units above its target while counting its duration down by the fixed step. Groups are
 * not removed here, and timer is only stored.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Survivor
{
    public class DelayGetCardInfo
    {
        public List<ParticleGroup> particleGroups = new List<ParticleGroup>();
        public float timer;
        public List<UICardItem> uiCardItems;

        public DelayGetCardInfo(float timer, List<UICardItem> uiCardItems)
        {
            this.timer = timer;
            this.uiCardItems = uiCardItems;
        }

        public void AddParticle(ParticleSystem particle, Vector3 srcPos, UICardItem dstObj, float duration)
        {
            if (duration > timer)
            {
                // A duration longer than timer only logs a warning, and the group is still added.
                Debug.LogWarning("[DelayGetCardInfo] AddParticle fail, particle duration > timer");
            }

            particleGroups.Add(new ParticleGroup(particle, srcPos, dstObj, duration));
        }

        public void FixedUpdateParticlePos()
        {
            // 遍歷particle
            for (int i = 0; i < particleGroups.Count; i++)
            {
                var particleGroup = particleGroups[i];

                // 計算你離目標還有多遠，當作t值的進度(會往上跳兩公尺)
                var progress = 0f;
                if (particleGroup.durationMax > 0)
                {
                    // Progress is elapsed time over total time: with durationMax 0.5 and 0.3 left,
                    // it is 0.4. A durationMax of 0 keeps the particle at srcPos.
                    progress = (particleGroup.durationMax - particleGroup.duration) / particleGroup.durationMax;
                }
                var dstPos = particleGroup.dstObj.transform.position;
                // Vector3.Lerp clamps progress to 1, so once duration goes negative the particle
                // sits on this raised point and follows the card if it moves.
                dstPos.y += 2f;

                // 設定位置
                particleGroup.particle.transform.position = Vector3.Lerp(particleGroup.srcPos, dstPos, progress);

                // 減少計時器
                particleGroup.duration -= Time.fixedDeltaTime;
            }
        }

        public class ParticleGroup
        {
            public ParticleSystem particle;
            public Vector3 srcPos;
            public UICardItem dstObj;
            public float duration;
            public float durationMax;

            public ParticleGroup(ParticleSystem particle, Vector3 srcPos, UICardItem dstObj, float duration)
            {
                this.particle = particle;
                this.srcPos = srcPos;
                this.dstObj = dstObj;
                this.duration = duration;
                this.durationMax = duration;
            }
        }
    }
}
