/*
 * A Revit external event base that gathers model data for dimension work. The WholeModel flag
 * picks the scope for both helpers: the whole document, or only what the active graphical view
 * shows. One helper returns instances of the device family. The other returns ids of
 * invisible-style detail curves that are referenced by dimensions carrying either annotation name.
 * Execute is empty here, so a subclass supplies the action and sets WholeModel before calling the
 * helpers.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;

namespace LorneDex.Tools.ExternalCommands
{
    public class BaseDimensionEvent : ExternalEventInfo
    {
        /// <summary>
        /// Dimension names are matched exactly against this and the meter name below; a dimension
        /// with any other name is skipped.
        /// </summary>
        public const string FeetAnnotation = "LorneDex_Feet";

        public const string MeterAnnotation = "LorneDex_Meter";

        /// <summary>
        /// When false, the helpers need an active graphical view, because its id scopes the
        /// collector.
        /// </summary>
        public bool WholeModel { get; set; }

        /// <summary>
        /// Does nothing at this level; the protected helpers carry the shared logic.
        /// </summary>
        public override void Execute(UIApplication app) { }

        protected List<FamilyInstance> GetFamilyInstances(UIDocument doc)
        {
            FilteredElementCollector collector;

            if (WholeModel)
                collector = new FilteredElementCollector(doc.Document).OfClass(typeof(FamilyInstance));
            else
                collector = new FilteredElementCollector(doc.Document, doc.ActiveGraphicalView.Id).OfClass(typeof(FamilyInstance));

            // Matches on the family name of each instance's type, so instances of any type in that
            // family are kept.
            return collector.ToElements().Cast<FamilyInstance>()
                .Where(fi => fi.Symbol.FamilyName == FamilyLoader.DeviceFamilyName).ToList();
        }

        protected List<ElementId> GetElementsWithDimension(UIDocument doc)
        {
            FilteredElementCollector collector;

            if (WholeModel)
                collector = new FilteredElementCollector(doc.Document).OfClass(typeof(Dimension));
            else
                collector = new FilteredElementCollector(doc.Document, doc.ActiveGraphicalView.Id).OfClass(typeof(Dimension));

            var dimensions = collector.ToElements().Cast<Dimension>().ToList();

            var elementIds = new List<ElementId>();

            foreach (var dimension in dimensions)
            {
                if (dimension.Name == FeetAnnotation || dimension.Name == MeterAnnotation)
                {
                    foreach (Reference reference in dimension.References)
                    {
                        var element = doc.Document.GetElement(reference.ElementId);

                        // Only references that resolve to a detail curve whose line style is named
                        // "<Invisible lines>" are kept, and the match is on that exact text. The
                        // list is not deduplicated, so a curve referenced by two matching
                        // dimensions appears twice.
                        if (element is DetailCurve && (element as DetailCurve).LineStyle.Name == "<Invisible lines>")
                        {
                            elementIds.Add(element.Id);
                        }
                    }
                }
            }

            return elementIds;
        }
    }
}
