/*
 * Contract with the same Execute signature as ICreateModel, plus a settable list of patterns and a
 * TaskFinished completion event.
 */
using System.Collections.Generic;

namespace LorneDex.Common.Interfaces
{
    public interface IEditModel
    {
        event TaskFinishedHandler TaskFinished;
        List<IPattern> Patterns { get; set; }
        void Execute(IPattern pattern, ISizeInfo sizeInfo, int refHeight, int rotationAngle);
        void TaskCompleted(ITaskArgs args);
    }
}
