/*
 * Selection filter that accepts only filled region elements and rejects every sub-element
 * reference during an interactive pick.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace LorneDex.Tools.ExternalCommands
{
    public class SelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            if (element is FilledRegion)
                return true;

            return false;
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
