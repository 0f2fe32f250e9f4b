/*
 * Groups coroutines into one command. Add sums their durations and keeps the highest wait rate
 * seen. When run as a Unity coroutine, Execute plays them in the order they were added, each
 * finishing before the next, and then reports completion.
 */
using System.Collections;
using System.Collections.Generic;
using System;

namespace Survivor
{
	public class VisualActionsCommand : ICommand
	{
		public List<IEnumerator> visualActions = null;
		public float duration { get; set; }
		public CommandWaitRate nextCmdWaitRate { get; set; }

		public VisualActionsCommand(CommandWaitRate cmdWaitRate = CommandWaitRate.Short)
		{
			visualActions = new List<IEnumerator>();
			duration = 0f;
			nextCmdWaitRate = cmdWaitRate;
		}

		public void Add(IEnumerator visualAction, float duration = 0f, CommandWaitRate waitRate = CommandWaitRate.Short)
		{
			visualActions.Add(visualAction);
			this.duration += duration;
			// Compares enum order, so a lower rate never lowers one already set.
			if (nextCmdWaitRate < waitRate)
			{
				nextCmdWaitRate = waitRate;
			}
		}

		public IEnumerator Execute(Action<ICommand> onComplete = null)
		{
			for(int i = 0; i < visualActions.Count; i++)
			{
				yield return visualActions[i];
			}
			onComplete?.Invoke(this);
		}
	}
}
