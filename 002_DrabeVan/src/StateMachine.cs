using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace DrabeVan
{
	/// <summary>
	/// State machine over the values of the enum T. For each value X the owner's methods X_Enter,
	/// X_Update and X_Exit are bound by name, whatever their access. X_Enter and X_Exit return
	/// IEnumerator and run as coroutines on the owner; X_Update runs once a frame while X is the
	/// current state and no transition is running.
	/// </summary>
	public class StateMachine<T> : IStateMachine where T : struct, Enum
	{
		private const BindingFlags BINDING = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		private readonly MonoBehaviour component;
		private readonly Dictionary<T, StateMapping> stateLookup = new Dictionary<T, StateMapping>();

		private StateMapping currentState;
		/// <summary>
		/// A Safe change asked for during a transition. Only the last one asked for is kept.
		/// </summary>
		private StateMapping queuedState;
		private Coroutine transitionRoutine;
		private bool isInTransition;

		public MonoBehaviour Component { get { return this.component; } }
		public StateMapping CurrentStateMap { get { return this.currentState; } }
		public bool IsInTransition { get { return this.isInTransition; } }

		/// <summary>
		/// The state entered last; default(T) before the first ChangeState.
		/// </summary>
		public T State
		{
			get { return this.currentState == null ? default(T) : (T)this.currentState.state; }
		}

		private StateMachine(MonoBehaviour component)
		{
			this.component = component;

			Type ownerType = component.GetType();
			foreach (string name in Enum.GetNames(typeof(T)))
			{
				T value = (T)Enum.Parse(typeof(T), name);
				StateMapping mapping = new StateMapping(value);
				mapping.enter = Bind<Func<IEnumerator>>(component, ownerType, name + "_Enter");
				mapping.update = Bind<Action>(component, ownerType, name + "_Update");
				mapping.exit = Bind<Func<IEnumerator>>(component, ownerType, name + "_Exit");
				this.stateLookup[value] = mapping;
			}

			component.StartCoroutine(this.UpdateRoutine());
		}

		/// <summary>
		/// Binds the owner's state methods. No state is entered until the first ChangeState.
		/// </summary>
		public static StateMachine<T> Initialize(MonoBehaviour component)
		{
			return new StateMachine<T>(component);
		}

		/// <summary>
		/// Runs the current state's X_Exit, then the new state's X_Enter. During a transition a
		/// Safe change is queued: asked for during the exit, it is entered instead of newState;
		/// asked for during the enter, it follows once that enter ends. Overwrite stops the
		/// transition at once. Changing to the current state exits and enters it again.
		/// </summary>
		public void ChangeState(T newState, StateTransition transition = StateTransition.Safe)
		{
			StateMapping next = this.stateLookup[newState];

			if (this.isInTransition)
			{
				if (transition == StateTransition.Safe)
				{
					this.queuedState = next;
					return;
				}

				this.component.StopCoroutine(this.transitionRoutine);
				this.isInTransition = false;
			}

			this.queuedState = null;
			this.transitionRoutine = this.component.StartCoroutine(this.TransitionRoutine(next));
		}

		private IEnumerator TransitionRoutine(StateMapping next)
		{
			this.isInTransition = true;

			while (next != null)
			{
				if (this.currentState != null && this.currentState.exit != null)
				{
					yield return this.currentState.exit();
				}

				// A change asked for during the exit replaces the state being entered.
				if (this.queuedState != null)
				{
					next = this.queuedState;
					this.queuedState = null;
				}

				this.currentState = next;

				if (next.enter != null)
				{
					yield return next.enter();
				}

				next = this.queuedState;
				this.queuedState = null;
			}

			this.isInTransition = false;
		}

		private IEnumerator UpdateRoutine()
		{
			while (true)
			{
				if (!this.isInTransition && this.currentState != null && this.currentState.update != null)
				{
					this.currentState.update();
				}
				yield return null;
			}
		}

		private static TDelegate Bind<TDelegate>(MonoBehaviour component, Type ownerType, string methodName) where TDelegate : Delegate
		{
			MethodInfo method = ownerType.GetMethod(methodName, BINDING);
			if (method == null)
			{
				return null;
			}
			return (TDelegate)Delegate.CreateDelegate(typeof(TDelegate), component, method);
		}
	}
}
