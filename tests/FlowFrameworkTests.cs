/*
 * Exercises the generic state machine, the build-version reader and the object pool, each on a
 * fresh engine. FlowOwner supplies Enter, Update and Exit handlers that the machine picks up from
 * the owner, and each handler records its call in log. Its two flags make a handler ask for
 * another state while a transition is still running. Each test creates its objects, drives time
 * through StandIn.Frames, then checks the log order, the current State and IsInTransition.
 */
using System.Collections;
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;
using Xunit;

namespace Survivor.Tests
{
    public class FlowFrameworkTests : TestWorld
    {
        public enum Phase
        {
            Idle,
            Round,
            Attack,
            End
        }

        /// <summary>A state owner shaped like GamePlayController: private X_Enter/X_Update/X_Exit found by name.</summary>
        public class FlowOwner : MonoBehaviour
        {
            public StateMachine<Phase> fsm;
            public List<string> log = new List<string>();
            /// <summary>
            /// When set, Round_Exit asks for End after its first yield. The second test uses this
            /// to show that the request replaces the state the exit was leaving for.
            /// </summary>
            public bool endFromRoundExit;
            /// <summary>
            /// When set, Round_Enter asks for Attack before its one-second wait, while the enter
            /// transition is still in progress.
            /// </summary>
            public bool attackFromRoundEnter;

            private IEnumerator Round_Enter()
            {
                this.log.Add("Round_Enter");
                if (this.attackFromRoundEnter)
                {
                    this.fsm.ChangeState(Phase.Attack);
                }
                yield return new WaitForSeconds(1f);
                this.log.Add("Round_Entered");
            }

            private void Round_Update()
            {
                this.log.Add("Round_Update");
            }

            private IEnumerator Round_Exit()
            {
                this.log.Add("Round_Exit");
                yield return null;
                if (this.endFromRoundExit)
                {
                    this.fsm.ChangeState(Phase.End);
                    // Leaving early here keeps Round_Exited out of the log, which the second
                    // test's exact log check depends on.
                    yield break;
                }
                this.log.Add("Round_Exited");
            }

            private IEnumerator Attack_Enter()
            {
                this.log.Add("Attack_Enter");
                yield break;
            }

            private IEnumerator End_Enter()
            {
                this.log.Add("End_Enter");
                yield break;
            }
        }

        private FlowOwner CreateOwner()
        {
            var owner = new GameObject("GamePlay").AddComponent<FlowOwner>();
            // The machine is bound to this owner before any ChangeState, since every test changes
            // state straight after creating it.
            owner.fsm = StateMachine<Phase>.Initialize(owner);
            return owner;
        }

        [Fact]
        public void EnterRunsAsACoroutineAndAChangeAskedDuringItWaitsUntilItEnds()
        {
            var owner = this.CreateOwner();
            owner.attackFromRoundEnter = true;

            owner.fsm.ChangeState(Phase.Round);
            // Three 0.1 s steps total 0.3 s, short of Round_Enter's one-second wait. So the state
            // is still Round, the transition is still running, and no Update has run.
            StandIn.Frames(3, 0.1f);

            Assert.Equal(Phase.Round, owner.fsm.State);
            Assert.True(owner.fsm.IsInTransition);
            Assert.DoesNotContain("Round_Update", owner.log);

            // Ten more steps pass the wait. The Attack request held since Round_Enter then runs
            // the whole Round exit before Attack_Enter, giving these five entries in order.
            StandIn.Frames(10, 0.1f);

            Assert.Equal(new[] { "Round_Enter", "Round_Entered", "Round_Exit", "Round_Exited", "Attack_Enter" }, owner.log);
            Assert.Equal(Phase.Attack, owner.fsm.State);
            Assert.False(owner.fsm.IsInTransition);
        }

        [Fact]
        public void UpdateRunsEachFrameOnceEnteredAndAChangeAskedDuringExitIsEnteredInstead()
        {
            var owner = this.CreateOwner();
            owner.fsm.ChangeState(Phase.Round);
            // Fifteen 0.1 s steps pass the one-second enter wait, so Update has had frames to run
            // in.
            StandIn.Frames(15, 0.1f);
            Assert.Contains("Round_Update", owner.log);

            // As PlayerRound_Exit does when the fight ends while the turn is handed over.
            owner.endFromRoundExit = true;
            owner.log.Clear();
            // Attack is asked for, but the exit's own request for End is the one entered: the log
            // has no Attack_Enter.
            owner.fsm.ChangeState(Phase.Attack);
            StandIn.Frames(3, 0.1f);

            Assert.Equal(new[] { "Round_Exit", "End_Enter" }, owner.log);
            Assert.Equal(Phase.End, owner.fsm.State);
        }

        [Fact]
        public void BuildVersionIsReadFromStreamingAssetsOrFallsBackToTheApplicationVersion()
        {
            var holder = new GameObject("Main");
            // Adding the component to an inactive object keeps Unity from calling its Awake, so
            // only GetBuildVersion runs here.
            holder.SetActive(false);
            var main = holder.AddComponent<MainController>();
            Assert.Equal(Application.version, main.GetBuildVersion());

            // The same instance now returns the file's text, so the version is read again on each
            // call rather than kept from the first.
            this.WriteFile("Data/StreamingAssets/_version", "1.2.3-steam");
            Assert.Equal("1.2.3-steam", main.GetBuildVersion());
        }

        [Fact]
        public void AFixedPoolHandsOutItsObjectsInTurnOnceAllAreInUse()
        {
            var prefab = StandIn.NewPrefab("DamageNumber");
            var holder = new GameObject("Pool");
            holder.SetActive(false);
            var pool = holder.AddComponent<ObjectPool>();
            pool.prefab = prefab;
            pool.preAmount = 2;
            pool.spawn = false;
            // Activating only after prefab, preAmount and spawn are set lets the pool's start-up
            // see the final settings.
            holder.SetActive(true);

            var first = pool.GetPoolObject();
            var second = pool.GetPoolObject();
            Assert.Equal(2, pool.GetActiveCount());
            // With both objects in use and spawn off, further requests wrap round to first, then
            // second, instead of creating more.
            Assert.Same(first, pool.GetPoolObject());
            Assert.Same(second, pool.GetPoolObject());

            pool.RecyclePoolObject(first);
            Assert.Equal(1, pool.GetActiveCount());
            // Recycling first frees it, so the next request returns it, and the pool still holds
            // only its two objects.
            Assert.Same(first, pool.GetPoolObject());
            Assert.Equal(2, pool.objPool.Count);
        }
    }
}
