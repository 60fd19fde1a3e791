/*
 * Abstract base whose Execute acts on the Revit application, with a transaction name and a success
 * flag.
 */
using Autodesk.Revit.UI;

namespace LorneDex.Tools.ExternalCommands
{
    public abstract class ExternalEventInfo
    {
        public abstract void Execute(UIApplication app);
        public string TransactionName { get; set; }
        public bool IsSuccess { get; set; }
    }
}
