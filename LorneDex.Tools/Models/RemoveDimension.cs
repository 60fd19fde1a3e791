/*
 * Runs a dimension-removal event directly on the stored application with the chosen scope, and
 * reports completion to subscribers.
 */
using LorneDex.Common.Interfaces;
using LorneDex.Tools.ExternalCommands;
using LorneDex.Tools.Helpers;

namespace LorneDex.Tools.Models
{
    public class RemoveDimension : IRemoveDimension
    {
        public event TaskFinishedHandler TaskFinished;

        public void Execute(bool wholeModel)
        {
            RemoveDimensionEvent externalEvent = new RemoveDimensionEvent()
            {
                WholeModel = wholeModel
            };

            externalEvent.TaskFinished += TaskCompleted;
            externalEvent.Execute(ConstantMembers.ActiveDocument.Application);
        }

        public void TaskCompleted(ITaskArgs arg)
        {
            // The event's argument is dropped, so subscribers always receive null whatever the
            // removal reported.
            this.TaskFinished?.Invoke(null);
        }
    }
}
