/*
 * Packs the chosen pattern, size, reference height and rotation into a new create event and
 * subscribes to its completion. It then sets that event as the shared handler's EventInfo before
 * raising it. Execute returns nothing; the outcome reaches callers only through TaskFinished,
 * which relays the event's arguments unchanged.
 */
using Autodesk.Revit.DB;
using LorneDex.Common.Interfaces;
using LorneDex.Tools.ExternalCommands;

namespace LorneDex.Tools.Models
{
    public class CreateModel : ICreateModel
    {
        public event TaskFinishedHandler TaskFinished;

        public void Execute(IPattern pattern, ISizeInfo sizeInfo, int refHeight, int rotationAngle)
        {
            CreateEvent externalEvent = new CreateEvent();
            externalEvent.SelectedPattern = pattern;
            externalEvent.SelectedSize = sizeInfo;
            externalEvent.RefHeight = refHeight;
            externalEvent.RotationAngle = rotationAngle;

            externalEvent.TaskFinished += TaskCompleted;

            ExternalEventHandler.HandlerInstance.EventInfo = externalEvent;
            ExternalEventHandler.HandlerInstance.Raise();
        }

        public void TaskCompleted(ITaskArgs args)
        {
            this.TaskFinished?.Invoke(args);
        }
    }
}
