/*
 * Hands the current Patterns list to a new toggle event and subscribes to its completion. It
 * places the event in the shared handler's EventInfo before raising it, and TaskCompleted relays
 * the event's arguments unchanged to this object's subscribers.
 */
using Autodesk.Revit.DB;
using LorneDex.Common.Interfaces;
using LorneDex.Tools.ExternalCommands;
using LorneDex.Tools.Helpers;
using System.Collections.Generic;

namespace LorneDex.Tools.Models
{
    public class ToggleBeam : IToggleBeam
    {
        public event TaskFinishedHandler TaskFinished;
        public List<IPattern> Patterns { get; set; }

        public void Toggle()
        {
            ToggleBeamEvent externalEvent = new ToggleBeamEvent();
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
