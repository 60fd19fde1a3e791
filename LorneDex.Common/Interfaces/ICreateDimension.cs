/*
 * Contract for a dimension task that takes a unit and a whole-model flag and reports completion
 * through TaskFinished.
 */
using LorneDex.Common.Enums;

namespace LorneDex.Common.Interfaces
{
    public interface ICreateDimension
    {
        event TaskFinishedHandler TaskFinished;
        void Execute(UnitTypes unitType, bool wholeModel);
        void TaskCompleted(ITaskArgs args);
    }
}
