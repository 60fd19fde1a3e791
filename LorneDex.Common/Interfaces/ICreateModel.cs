/*
 * Contract for a model task that takes a pattern, size, reference height and rotation angle.
 */
namespace LorneDex.Common.Interfaces
{
    public interface ICreateModel
    {
        event TaskFinishedHandler TaskFinished;
        void Execute(IPattern pattern, ISizeInfo sizeInfo, int refHeight, int rotationAngle);
        void TaskCompleted(ITaskArgs args);
    }
}
