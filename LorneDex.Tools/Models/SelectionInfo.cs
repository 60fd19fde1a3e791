/*
 * Execute looks among the selected elements for the first group that owns a collected pattern
 * region. It takes that group's region marked "1" and resolves its pattern element's name into a
 * known pattern and size. It then raises a collect event through the shared handler, seeded with a
 * separate SelectionInfo. When that event finishes, TaskCompleted copies the returned angle and
 * height from the stored event into this object, so the _externalEvent field is the state linking
 * the two calls.
 */
using Autodesk.Revit.DB;
using LorneDex.Common.Interfaces;
using LorneDex.Tools.ExternalCommands;
using LorneDex.Tools.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace LorneDex.Tools.Models
{
    /// <summary>
    /// Reads the selected pattern group back into pattern, size, height and angle, then raises
    /// TaskFinished with itself, or with null when nothing is selected or no pattern is found.
    /// </summary>
    public class SelectionInfo : ISelectionInfo, ITaskArgs
    {
        public event TaskFinishedHandler TaskFinished;

        public IPattern SelectedPattern { get; set; }
        public ISizeInfo SelectedSize { get; set; }
        public int RefHeight { get; set; }
        public int RotationAngle { get; set; }

        /// <summary>
        /// Holds the event started by the latest Execute so TaskCompleted can read its results; the
        /// null paths in Execute call TaskCompleted(null) and never read it.
        /// </summary>
        private CollectInfoEvent _externalEvent;

        public void Execute(List<IPattern> Patterns)
        {
            ICollection<ElementId> ids = ConstantMembers.ActiveDocument.Selection.GetElementIds().ToList();
            if (ids.Count() > 0)
            {
                Document doc = ConstantMembers.ActiveDocument.Document;
                {
                    // Every pattern region in the document, used to match selected groups by
                    // element id.
                    List<PatternInfo> allGroups = PatternInfo.CollectRegions(doc);

                    PatternInfo patternInfo = null;
                    foreach (ElementId id in ids)
                    {
                        var eItem = doc.GetElement(id);
                        // Only groups are considered. The first group that owns any collected
                        // region ends the search even when none of its regions has mark "1";
                        // patternInfo then stays null and subscribers get null.
                        if (eItem is Group)
                        {
                            if (allGroups.Any(p => p.GroupId == eItem.Id.IntegerValue))
                            {
                                patternInfo = allGroups.FirstOrDefault(p => p.GroupId == eItem.Id.IntegerValue && p.Region.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString() == "1");
                                break;
                            }
                        }
                    }

                    if (patternInfo != null)
                    {
                        var pattern = doc.GetElement(new ElementId(patternInfo.BmaId));
                        // The element name is split at the first space only, so a name "A B C"
                        // gives pattern name "A" and size name "B C".
                        string[] patternNameSizeName = pattern.Name.Split(new char[] { ' ' }, 2);
                        string patternName = patternNameSizeName[0];
                        string sizeName = patternNameSizeName[1];
                        SelectedPattern = Patterns.FirstOrDefault(p => p.Name == patternName);
                        SelectedSize = SelectedPattern.Sizes.FirstOrDefault(s => s.Name == sizeName);

                        // The event gets its own new SelectionInfo, seeded with the resolved
                        // pattern and size, a starting height of 10 and an angle of 0, while
                        // subscribers receive this object.
                        _externalEvent = new CollectInfoEvent
                        {
                            SelectedPatternInfo = patternInfo,
                            SelectionInfo = new SelectionInfo()
                        };

                        _externalEvent.SelectionInfo.SelectedPattern = SelectedPattern;
                        _externalEvent.SelectionInfo.SelectedSize = SelectedSize;
                        _externalEvent.SelectionInfo.RefHeight = 10;
                        _externalEvent.SelectionInfo.RotationAngle = 0;

                        var locationPoint = (LocationPoint)pattern.Location;
                        _externalEvent.LocationPoint = locationPoint.Point;
                        _externalEvent.TaskFinished += TaskCompleted;
                        ExternalEventHandler.HandlerInstance.EventInfo = _externalEvent;
                        ExternalEventHandler.HandlerInstance.Raise();
                    }
                    else
                        TaskCompleted(null);
                }
            }
            else
                TaskCompleted(null);
        }

        public void TaskCompleted(ITaskArgs args)
        {
            if (args != null)
            {
                this.RotationAngle = _externalEvent.ReturnAngle;
                this.RefHeight = _externalEvent.RefHeight;
                this.TaskFinished?.Invoke(this);
            }
            else
                this.TaskFinished?.Invoke(null);
        }
    }
}
