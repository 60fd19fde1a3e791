/*
 * Contract for a parameterless toggle over a settable list of patterns, reporting completion
 * through TaskFinished.
 */
using System.Collections.Generic;

namespace LorneDex.Common.Interfaces
{
    public interface IToggleBeam
    {
        event TaskFinishedHandler TaskFinished;
        List<IPattern> Patterns { get; set; }
        void Toggle();
        void TaskCompleted(ITaskArgs args);
    }
}
