/*
 * Builds a dimension event for the stored active document with the chosen units and scope. It runs
 * the event directly on the stored application, not through the shared handler, and relays the
 * event's completion arguments unchanged to this object's TaskFinished subscribers.
 */
using LorneDex.Common.Enums;
using LorneDex.Common.Interfaces;
using LorneDex.Tools.ExternalCommands;
using LorneDex.Tools.Helpers;

namespace LorneDex.Tools.Models
{
    public class CreateDimension : ICreateDimension
    {
        public event TaskFinishedHandler TaskFinished;

        public void Execute(UnitTypes unitType, bool wholeModel)
        {
            CreateDimensionEvent externalEvent = new CreateDimensionEvent(ConstantMembers.ActiveDocument.Document)
            {
                UnitType = unitType,
                WholeModel = wholeModel
            };

            externalEvent.TaskFinished += TaskCompleted;
            externalEvent.Execute(ConstantMembers.ActiveDocument.Application);
        }

        public void TaskCompleted(ITaskArgs args)
        {
            this.TaskFinished?.Invoke(args);
        }
    }
}
