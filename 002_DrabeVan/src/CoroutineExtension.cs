using System;
using System.Collections;

namespace DrabeVan
{
	public static class CoroutineExtension
	{
		/// <summary>
		/// Wraps an action as a coroutine step: the action runs when the coroutine is run, not
		/// when this is called, and the step ends at once.
		/// </summary>
		public static IEnumerator YieldAction(Action action)
		{
			action();
			yield break;
		}
	}
}
