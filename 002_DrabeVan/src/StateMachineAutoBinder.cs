/*
 * Forwards state enter and exit events from the StandardStateMachine behaviours on the attached
 * Animator to callbacks given through Init. Awake caches the Animator, and each OnEnable calls
 * Rebind, which resets the Animator and points every behaviour's delegates at this component's
 * forwarding methods.
 */
using System;
using UnityEngine;

namespace DrabeVan
{
    [RequireComponent(typeof(Animator))]
    public class StateMachineAutoBinder : MonoBehaviour
    {
        [HideInInspector] public Animator animator;
        Action<AnimatorStateInfo> onStateEnter;
        Action<AnimatorStateInfo> onStateExit;

        private void Awake()
        {
            this.animator = this.GetComponent<Animator>();
        }
        private void OnEnable()
        {
            Rebind();
        }
        public void Init(Action<AnimatorStateInfo> onStateEnter, Action<AnimatorStateInfo> onStateExit)
        {
            this.onStateEnter = onStateEnter;
            this.onStateExit = onStateExit;
        }
        public void Rebind()
        {
            this.animator.Rebind();
            StandardStateMachine[] bs = animator.GetBehaviours<StandardStateMachine>();
            foreach (var b in bs)
            {
                // The behaviours hold this component's methods, not the Init callbacks, so a later
                // Init takes effect without calling Rebind again.
                b.onStateEnter = new Action<AnimatorStateInfo>(OnStateEnter);
                b.onStateExit = new Action<AnimatorStateInfo>(OnStateExit);
            }
        }
        void OnStateEnter(AnimatorStateInfo info)
        {
            // This stays null until Init is called, and events that arrive before then are
            // dropped.
            if (this.onStateEnter != null)
                this.onStateEnter(info);
        }
        private void OnStateExit(AnimatorStateInfo info)
        {
            if (this.onStateExit != null)
                this.onStateExit(info);
        }
    }

}
