using Autodesk.Revit.UI;

namespace LorneDex.Tools.ExternalCommands
{
    /// <summary>
    /// Runs the task models' events in Revit's API context. There is one shared EventInfo slot.
    /// </summary>
    public class ExternalEventHandler : IExternalEventHandler
    {
        private readonly ExternalEvent _externalEvent;

        /// <summary>
        /// Made once at startup by the register command, where the external event can be created.
        /// </summary>
        public static ExternalEventHandler HandlerInstance { get; set; }

        public ExternalEventInfo EventInfo { get; set; }

        public ExternalEventHandler()
        {
            _externalEvent = ExternalEvent.Create(this);
        }

        public void Raise()
        {
            _externalEvent.Raise();
        }

        public void Execute(UIApplication app)
        {
            EventInfo.Execute(app);
        }

        public string GetName()
        {
            return "LorneDex";
        }
    }
}
