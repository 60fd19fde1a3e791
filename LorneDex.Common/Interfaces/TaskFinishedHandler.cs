/*
 * Callback signature that every task interface here uses to signal completion.
 */
namespace LorneDex.Common.Interfaces
{
    public delegate void TaskFinishedHandler(ITaskArgs  taskArgs);
}
