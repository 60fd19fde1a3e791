/*
 * Selection filter that lets a pick accept only groups whose integer element id is in the list
 * given to the constructor. It never accepts sub-element references such as faces or edges.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;

namespace LorneDex.Tools.ExternalCommands
{
    public class GroupFilter : ISelectionFilter
    {
        private List<int> _groups;

        public GroupFilter(List<int> groups)
        {
            _groups = groups;
        }

        public bool AllowElement(Element element)
        {
            if (element is Group && _groups.Contains(element.Id.IntegerValue))
                return true;

            return false;
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
