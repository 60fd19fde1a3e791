/*
 * Contract for a dimension-removal task that takes a whole-model flag and reports completion
 * through TaskFinished.
 */
namespace LorneDex.Common.Interfaces
{
    public interface IRemoveDimension
    {
        event TaskFinishedHandler TaskFinished;
        void Execute(bool wholeModel);
        void TaskCompleted(ITaskArgs arg);
    }
}
