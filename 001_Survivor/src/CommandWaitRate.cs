/*
 * How long to wait before the next command, as ICommand.nextCmdWaitRate gives it.
 */
namespace Survivor
{
    public enum CommandWaitRate
    {
        Short,
        Normal,
        Long,
        Wait,
    }
}
