/*
 * Serializable set of particle systems for a coin throw effect: coins, stopped, gems and one
 * ambience line.
 */
using System;
using UnityEngine;

namespace Survivor
{
    [Serializable]
    public struct ThrowCoinEffectParticle
    {
        public ParticleSystem[] particleCoins;
        public ParticleSystem[] particleStopped;
        public ParticleSystem[] particleGems;
        public ParticleSystem   particleAmbienceLine;
    }
}
