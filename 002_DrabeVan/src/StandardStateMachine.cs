using System;
using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// Put on an Animator state; forwards the state's enter and exit to the delegates that
	/// StateMachineAutoBinder assigns. Unassigned delegates are skipped.
	/// </summary>
	public class StandardStateMachine : StateMachineBehaviour
	{
		public Action<AnimatorStateInfo> onStateEnter;
		public Action<AnimatorStateInfo> onStateExit;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (this.onStateEnter != null)
			{
				this.onStateEnter(stateInfo);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (this.onStateExit != null)
			{
				this.onStateExit(stateInfo);
			}
		}
	}
}
