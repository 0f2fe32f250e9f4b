using System;
using System.Collections;

namespace Survivor
{
    /// <summary>
    /// 命令
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// 执行命令
        /// </summary>
        IEnumerator Execute(Action<ICommand> onComplete = null);
        
        /// <summary>
        /// 命令持续时间
        /// </summary>
        float duration { get; }
        
        /// <summary>
        /// 下一个命令前摇时间
        /// </summary>
        CommandWaitRate nextCmdWaitRate { get; }
    }
}
