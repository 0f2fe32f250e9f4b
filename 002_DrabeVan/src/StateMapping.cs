using System;
using System.Collections;

namespace DrabeVan
{
	/// <summary>
	/// One state of a StateMachine and the owner's methods bound to it. A method the owner does
	/// not declare stays null and is skipped.
	/// </summary>
	public class StateMapping
	{
		public readonly object state;

		public Func<IEnumerator> enter;
		public Action update;
		public Func<IEnumerator> exit;

		public StateMapping(object state)
		{
			this.state = state;
		}
	}
}
