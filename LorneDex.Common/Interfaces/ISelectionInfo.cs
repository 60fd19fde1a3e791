/*
 * Execute receives the candidate patterns, and the properties hold the chosen pattern, size,
 * height and angle. Because it extends ITaskArgs, the selection itself can be passed to a
 * TaskFinishedHandler.
 */
using System.Collections.Generic;

namespace LorneDex.Common.Interfaces
{
    public interface ISelectionInfo :ITaskArgs
    {
        event TaskFinishedHandler TaskFinished;
        IPattern SelectedPattern { get; set; }
        ISizeInfo SelectedSize { get; set; }
        int RefHeight { get; set; }
        int RotationAngle { get; set; }
        void Execute(List<IPattern> Patterns);
    }
}
