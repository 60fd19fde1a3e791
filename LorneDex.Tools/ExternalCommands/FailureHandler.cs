/*
 * Failure preprocessor for a Revit transaction. It deletes warnings and rolls back as soon as an
 * error is found; otherwise it lets the transaction commit, and it returns Continue when there are
 * no messages.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace LorneDex.Tools.ExternalCommands
{
    public class FailureHandler : IFailuresPreprocessor
    {
        public FailureHandler() { }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            IList<FailureMessageAccessor> messages = failuresAccessor.GetFailureMessages();

            if (messages.Count == 0)
                return FailureProcessingResult.Continue;

            foreach (FailureMessageAccessor message in messages)
            {
                // An error returns at once, so warnings later in the list stay undeleted.
                // Severities other than Warning and Error are passed over.
                if (message.GetSeverity() == FailureSeverity.Warning)
                    failuresAccessor.DeleteWarning(message);
                else if (message.GetSeverity() == FailureSeverity.Error)
                    return FailureProcessingResult.ProceedWithRollBack;
            }

            return FailureProcessingResult.ProceedWithCommit;
        }
    }
}
