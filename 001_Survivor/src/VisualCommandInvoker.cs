using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Queues the visual commands built by the game logic and plays them later as coroutines.
    /// The logic is already settled when a command is added; the invoker only shows it.
    /// </summary>
    public class VisualCommandInvoker : MonoBehaviour
    {
        /// <summary>
        /// Share of a command's declared duration to wait before the next command starts when
        /// commands overlap, by CommandWaitRate (Short, Normal, Long). Wait always waits for the
        /// command to finish.
        /// </summary>
        [SerializeField] private float shortWaitRate = 0.25f;
        [SerializeField] private float normalWaitRate = 0.5f;
        [SerializeField] private float longWaitRate = 1.0f;

        private Queue<ICommand> waitingCmds = new Queue<ICommand>();

        /// <summary>
        /// Commands started and not finished yet.
        /// </summary>
        public List<ICommand> playingCmds { get; private set; } = new List<ICommand>();

        public void AddCommand(VisualActionsCommand cmd)
        {
            if (cmd == null)
            {
                return;
            }
            this.waitingCmds.Enqueue(cmd);
        }

        /// <summary>
        /// Plays the queued commands one at a time; each starts only after the previous one has
        /// finished. Commands added while playing are played too.
        /// </summary>
        public IEnumerator YieldExecuteAllCommandsStepByStep()
        {
            while (this.waitingCmds.Count > 0)
            {
                ICommand cmd = this.waitingCmds.Dequeue();
                this.playingCmds.Add(cmd);
                yield return cmd.Execute(this.OnCommandComplete);
            }
        }

        /// <summary>
        /// Starts the queued commands so that they overlap: the next one starts after the lead
        /// time given by the previous command's nextCmdWaitRate. Ends when all of them have
        /// finished, or when ClearPlayingCmds gives them up.
        /// </summary>
        public IEnumerator YieldExecuteAllCommands()
        {
            while (this.waitingCmds.Count > 0)
            {
                ICommand cmd = this.waitingCmds.Dequeue();
                this.playingCmds.Add(cmd);

                if (cmd.nextCmdWaitRate == CommandWaitRate.Wait)
                {
                    yield return cmd.Execute(this.OnCommandComplete);
                    continue;
                }

                this.StartCoroutine(cmd.Execute(this.OnCommandComplete));
                float waitTime = cmd.duration * GetWaitRate(cmd.nextCmdWaitRate);
                if (waitTime > 0f)
                {
                    yield return new WaitForSeconds(waitTime);
                }
            }

            while (this.playingCmds.Count > 0)
            {
                yield return null;
            }
        }

        private float GetWaitRate(CommandWaitRate waitRate)
        {
            switch (waitRate)
            {
                case CommandWaitRate.Normal:
                    return this.normalWaitRate;
                case CommandWaitRate.Long:
                    return this.longWaitRate;
                default:
                    return this.shortWaitRate;
            }
        }

        private void OnCommandComplete(ICommand cmd)
        {
            this.playingCmds.Remove(cmd);
        }

        /// <summary>
        /// Forgets the commands still counted as playing, so nothing waits on them any more;
        /// their coroutines keep running to the end.
        /// </summary>
        public void ClearPlayingCmds()
        {
            this.playingCmds.Clear();
        }
    }
}
