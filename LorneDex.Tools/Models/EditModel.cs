/*
 * Like the create path, but for editing: pattern, size, height, rotation and the known pattern
 * list go into a new edit event. That event becomes the shared handler's EventInfo before the
 * handler is raised, and its completion arguments are relayed unchanged to TaskFinished
 * subscribers.
 */
using Autodesk.Revit.DB;
using LorneDex.Common.Interfaces;
using LorneDex.Tools.ExternalCommands;
using LorneDex.Tools.Helpers;
using System.Collections.Generic;

namespace LorneDex.Tools.Models
{
    internal class EditModel : IEditModel
    {
        public event TaskFinishedHandler TaskFinished;
        public List<IPattern> Patterns { get; set; }

        public void Execute(IPattern pattern, ISizeInfo sizeInfo, int refHeight, int rotationAngle)
        {
            EditEvent externalEvent = new EditEvent();
            externalEvent.SelectedPattern = pattern;
            externalEvent.SelectedSize = sizeInfo;
            externalEvent.RefHeight = refHeight;
            externalEvent.RotationAngle = rotationAngle;
            // Whatever list Patterns holds when Execute is called is handed on as it is, null
            // included if it was never set.
            externalEvent.Patterns = Patterns;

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
