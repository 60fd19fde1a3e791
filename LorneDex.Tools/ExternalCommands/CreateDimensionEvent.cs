/*
 * Adds length dimensions to the filled regions tied to family instances in the active Revit
 * document, as one undo step. Execute(UIApplication) wraps the work in a transaction group,
 * gathers the instances and region patterns, and passes them to the second Execute. For each
 * instance whose regions are not yet dimensioned, that method collects the distinct straight
 * boundary edges and picks a top edge and an edge perpendicular to it. It extends each of these
 * along its collinear neighbours with GetLastSequence and draws an invisible helper line with a
 * dimension over the merged span. The helpers are then added to the region's rebuilt group, and
 * TaskFinished fires at the end.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LorneDex.Common.Enums;
using LorneDex.Common.Interfaces;
using LorneDex.Tools.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace LorneDex.Tools.ExternalCommands
{
    /// <summary>
    /// External event handler whose state is the invisible line style found at construction and the
    /// UnitType set from outside. UnitType should be set before the event runs, since
    /// CreateDimension reads it for every dimension.
    /// </summary>
    public class CreateDimensionEvent : BaseDimensionEvent
    {

        /// <summary>
        /// Raised with a null argument after every run of Execute(UIApplication), whether the
        /// transaction group was kept or rolled back.
        /// </summary>
        public event TaskFinishedHandler TaskFinished;
        public List<IPattern> Patterns { get; set; }
        /// <summary>
        /// Chooses the dimension type: Feet picks FeetAnnotation, and any other value picks
        /// MeterAnnotation.
        /// </summary>
        public UnitTypes UnitType { get; set; }

        /// <summary>
        /// Line style given to the helper detail curves; null when the document passed to the
        /// constructor has no style of that name.
        /// </summary>
        GraphicsStyle _invisibleLineStyle;
        public CreateDimensionEvent(Document doc)
        {
            _invisibleLineStyle = GetInvisibleLine(doc);
        }

        private GraphicsStyle GetInvisibleLine(Document doc)
        {
            // Scans every graphics style and returns the first whose name matches exactly; string
            // equality here is case sensitive.
            var styles = new FilteredElementCollector(doc).OfClass(typeof(GraphicsStyle)).Cast<GraphicsStyle>().ToList();
            foreach(var item in styles)
            {
                if (item.Name == "<Invisible lines>")
                {
                    return item;
                }
            }
            return null;
        }
        public override void Execute(UIApplication app)
        {
            UIDocument uiDoc = app.ActiveUIDocument;
            Document doc = app.ActiveUIDocument.Document;
            // Grouping lets Assimilate merge every per-instance transaction below into one undo
            // entry, or lets RollBack undo them all on any exception.
            using (TransactionGroup tGroup = new TransactionGroup(doc, "LorneDex_Add Annotations"))
            {
                try
                {
                    tGroup.Start();
                    var bmaInstances = GetFamilyInstances(uiDoc);
                    var patterns = PatternInfo.CollectRegions(doc);
                    Execute(uiDoc, bmaInstances, patterns);
                    tGroup.Assimilate();
                }
                catch (Exception e)
                {
                    tGroup.RollBack();
                    MessageBox.Show(e.Message, "LorneDex");
                }
            }
            // Sits after the using block, so listeners hear of completion even when an error
            // message was shown.
            TaskFinished?.Invoke(null);
        }

        public void Execute(UIDocument uiDoc, List<FamilyInstance> bmaInstances, List<PatternInfo> patterns)
        {
            Document doc = uiDoc.Document;
            // Regions are keyed by the integer id of their family instance. An instance with no
            // pattern entry makes the lookup below throw, which the caller turns into a rollback
            // and a message.
            var regDic = patterns.GroupBy(pi => pi.BmaId).ToDictionary(grp => grp.Key, grp => grp.ToList());
            foreach (var bma in bmaInstances)
            {
                List<FilledRegion> regions = regDic[bma.Id.IntegerValue].Select(pi => pi.Region).ToList();
                var pt = (bma.Location as LocationPoint).Point;
                XYZ insertionPoint = null;

                var regPoints = new Dictionary<FilledRegion, List<Curve>>();
                var cornerLines = new List<Curve>();
                // Only the group of the first region is tested, and when any member is already
                // dimensioned the whole instance is left untouched.
                if (!HasDimension(uiDoc, regions[0]))
                {
                    for (int i = 0; i < regions.Count; i++)
                    {
                        // Only the first boundary loop of each region is read.
                        var curves = regions[i].GetBoundaries()[0].ToList();
                        var filteredCurve = new List<Curve>();

                        foreach (Curve curve in curves)
                        {
                            //Skip Arc
                            if (!(curve is Arc))
                            {
                                if (insertionPoint == null)
                                {
                                    // Set once, from the first straight edge of any region: the
                                    // instance's plan position at that edge's height, used for all
                                    // later regions of this instance.
                                    insertionPoint = new XYZ(pt.X, pt.Y, curve.GetEndPoint(0).Z);
                                }
                                // Edges passing through the insertion point (distance below about
                                // 5e-10 after rounding to nine places) are left out of the
                                // outline.
                                if (Math.Round(Math.Abs(curve.Distance(insertionPoint)), 9) != 0)
                                {
                                    // An edge shared by two regions is kept once: a curve whose
                                    // Intersect with an earlier one is Equal is skipped.
                                    if (!cornerLines.Any(c => c.Intersect(curve) == SetComparisonResult.Equal))
                                    {
                                        cornerLines.Add(curve);
                                        filteredCurve.Add(curve);
                                    }
                                }
                            }
                        }
                        regPoints.Add(regions[i], filteredCurve);
                    }

                    List<XYZ> pts = new List<XYZ>();
                    foreach (var curve in cornerLines)
                    {
                        pts.Add(curve.GetEndPoint(0));
                        pts.Add(curve.GetEndPoint(1));
                    }

                    pts = pts.OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
                    var minX = pts.Min(x => x.X);
                    var maxX = pts.Max(x => x.X);
                    var minY = pts.Min(x => x.Y);
                    var maxY = pts.Max(x => x.Y);
                    var minPoint = pts.First(x => x.X == minX);
                    // With points sorted by X then Y, this picks the leftmost of the highest
                    // points; for example, endpoints (0,5), (3,5) and (3,0) give maxY 5 and
                    // topPoint (0,5).
                    var topPoint = pts.First(x => Util.IsEqual(x.Y, maxY));

                    Curve topLine = this.GetDimensionOnX(cornerLines, topPoint);
                    Curve rightLine = null;
                    var unit = (topLine as Line).Direction.Normalize();
                    // rightLine becomes the first other edge, in list order, that touches or
                    // overlaps topLine and is perpendicular to it.
                    foreach (var line in cornerLines)
                    {
                        if (topLine != line)
                        {
                            if (topLine.Intersect(line) != SetComparisonResult.Disjoint)
                            {
                                XYZ direction = (line as Line).Direction.Normalize();
                                if (Util.IsPerpendicular(unit, direction))
                                {
                                    rightLine = line;
                                    break;
                                }
                            }
                        }
                    }

                    // Each dimension spans from its edge to the last edge of that edge's collinear
                    // chain, so a side split into several segments gets one overall dimension.
                    var sequenceLine1 = GetLastSequence(cornerLines, topLine);
                    var sequenceLine2 = rightLine == null ? null : GetLastSequence(cornerLines, rightLine);

                    using (Transaction txRun = new Transaction(doc))
                    {
                        // Failures raised in this transaction go to the FailureHandler
                        // preprocessor instead of the default handling.
                        FailureHandler fail = new FailureHandler();
                        FailureHandlingOptions options = txRun.GetFailureHandlingOptions();
                        options.SetFailuresPreprocessor(fail);
                        txRun.SetFailureHandlingOptions(options);
                        txRun.Start("Edit beam");
                        // The annotations are created in the view that owns the family instance.
                        View view = (View)doc.GetElement(bma.OwnerViewId);
                        var top = CreateDimension(doc, view, topLine, sequenceLine1.Last());
                        // With no side edge, only the top gets an annotation.
                        var right = rightLine == null ? null : CreateDimension(doc, view, rightLine, sequenceLine2.Last());

                        Group regionGroup = (Group)doc.GetElement(regions[0].GroupId);
                        // The type id is read first, because ungrouping deletes the group.
                        ElementId groupTypeId = regionGroup.GetTypeId();
                        // UngroupMembers returns the former member ids, so the new group keeps the
                        // old members and adds the helper curves returned by CreateDimension.
                        List<ElementId> ids = regionGroup.UngroupMembers().ToList();
                        // Removes the old group type; NewGroup below makes a group of a new type.
                        doc.Delete(groupTypeId);
                        ids.Add(top.Id);
                        if (right != null)
                        {
                            ids.Add(right.Id);
                        }
                        doc.Create.NewGroup(ids);
                        txRun.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// True when any member of the region's group is among the ids returned by
        /// GetElementsWithDimension. The region must belong to a group, because the cast result is
        /// used directly.
        /// </summary>
        private bool HasDimension(UIDocument doc, FilledRegion filledRegion)
        {
            var regionGroup = (Group)doc.Document.GetElement(filledRegion.GroupId);
            var regionIds = regionGroup.GetMemberIds().ToList();
            var elementsWithDimension = GetElementsWithDimension(doc);
            //if any of the elements in the group has dimensions
            if (regionIds.Any(ed => elementsWithDimension.Contains(ed)))
            {
                return true;
            }
            //this means that the ids of the bma don't have any dimension
            return false;
        }

        /// <summary>
        /// Uses the same test as HasDimension but returns the unit of the first matching member's
        /// dimension: Meter when that dimension's name equals MeterAnnotation, Feet for any other
        /// name, and null when no member is dimensioned.
        /// </summary>
        public UnitTypes? GetUnitType(UIDocument doc, FilledRegion filledRegion)
        {
            var regionGroup = (Group)doc.Document.GetElement(filledRegion.GroupId);
            var regionIds = regionGroup.GetMemberIds().ToList();
            var elementsWithDimension = GetElementsWithDimension(doc);
            //if any of the elements in the group has dimensions
            ElementId dimId = regionIds.FirstOrDefault(ed => elementsWithDimension.Contains(ed));
            if (dimId != null)
            {
                // The unit is read from the dimension that references that helper line.
                var element = new FilteredElementCollector(doc.Document).OfClass(typeof(Dimension)).Cast<Dimension>()
                    .First(d => d.References.Cast<Reference>().Any(r => r.ElementId == dimId));
                return element.Name == MeterAnnotation ? UnitTypes.Meter : UnitTypes.Feet;
            }

            //this means that the ids of the bma don't have any dimension
            return null;
        }

        /// <summary>
        /// Returns one of the edges through topPoint. line1 is the first edge in list order that
        /// touches the point. line2 is a later edge touching it with the same direction, or
        /// otherwise the far end of line1's collinear chain. Their midpoints then decide which of
        /// the two is returned.
        /// </summary>
        private Curve GetDimensionOnX(List<Curve> cornerLines, XYZ topPoint)
        {
            Curve line1 = null;
            Curve line2 = null;
            for (int i = 0; i < cornerLines.Count; i++)
            {
                Curve curve = cornerLines[i];
                var dist = Math.Round(curve.Distance(topPoint), 9);
                //set the line1 when dist is zero and is null
                if (line1 == null && dist == 0)
                {
                    line1 = curve;
                }
                //set the line2 when dist is zero and is not null and direction is the same as line1
                else if (line2 == null && dist == 0)
                {
                    var unit1 = (line1 as Line).Direction.Normalize();
                    var unit2 = (curve as Line).Direction.Normalize();
                    // IsAlmostEqualTo on unit vectors accepts only edges running the same way, not
                    // reversed ones.
                    if (unit1.IsAlmostEqualTo(unit2))
                    {
                        line2 = curve;
                    }
                }
            }
            var sequence1 = this.GetLastSequence(cornerLines, line1);
            if (line2 == null)
            {
                // When line1 has no collinear neighbour, its chain is only itself, so line2 equals
                // line1 and the test below keeps line1.
                line2 = sequence1.Last();
            }
            var point1 = line1.Evaluate(0.5, false);
            var point2 = line2.Evaluate(0.5, false);
            //use line2 when it is at the same height as line1 and to its left
            if (Util.Compare(point2.Y, point1.Y) == 0 && Util.Compare(point2.X, point1.X) == -1)
            {
                line1 = line2;
            }
            return line1;
        }

        /// <summary>
        /// Draws the merged span as an invisible detail curve and dimensions the curve's two end
        /// references, so the dimension measures the whole chain however many edges it covers. The
        /// helper curve, not the dimension, is returned, and the caller adds it to the group.
        /// </summary>
        private DetailCurve CreateDimension(Document doc, View view, Curve topLine, Curve lastLine)
        {
            var line = MergeSequenceLine(topLine, lastLine);

            var dimHelper = doc.Create.NewDetailCurve(view, line);
            dimHelper.LineStyle = _invisibleLineStyle;
            ReferenceArray itemsToDimen = new ReferenceArray();
            itemsToDimen.Append(dimHelper.GeometryCurve.GetEndPointReference(0));
            itemsToDimen.Append(dimHelper.GeometryCurve.GetEndPointReference(1));

            // May duplicate a new dimension type, so this needs an open transaction, which txRun
            // provides.
            var dimensionType = GetDimensionStyle(doc, UnitType);
            doc.Create.NewDimension(view, line, itemsToDimen, dimensionType);
            return dimHelper;
        }

        /// <summary>
        /// Looks up the dimension type named for the unit. If it is absent, the method duplicates
        /// the first linear type that has parameters and sets that copy's length format to feet or
        /// meters with the matching symbol. Later calls find the created type by name, so it is
        /// made once per document.
        /// </summary>
        private DimensionType GetDimensionStyle(Document doc, UnitTypes unitType)
        {
            string dimensionName;
            var dimensionTypes = new FilteredElementCollector(doc).OfClass(typeof(DimensionType)).Cast<DimensionType>().ToList();
            if (unitType == UnitTypes.Feet)
            {
                dimensionName = FeetAnnotation;
            }
            else
            {
                dimensionName = MeterAnnotation;
            }
            var dimensionType = dimensionTypes.FirstOrDefault(dt => dt.Name == dimensionName);
            if (dimensionType == null)
            {
                var bottomDim = dimensionTypes.Where(dt => dt.StyleType == DimensionStyleType.Linear && dt.ParametersMap.Size > 0).FirstOrDefault();
                dimensionType = (DimensionType)bottomDim.Duplicate(dimensionName);
                FormatOptions fOptions = new FormatOptions();
                fOptions.UseDefault = false;
                if (unitType == UnitTypes.Feet)
                {
                    fOptions.SetUnitTypeId(UnitTypeId.Feet);
                    fOptions.SetSymbolTypeId(SymbolTypeId.Ft);
                }
                else
                {
                    fOptions.SetUnitTypeId(UnitTypeId.Meters);
                    fOptions.SetSymbolTypeId(SymbolTypeId.Meter);
                }
                dimensionType.SetUnitsFormatOptions(fOptions);
            }
            return dimensionType;
        }

        /// <summary>
        /// Builds one line from the outer ends of two segments. The start is the end of line1
        /// farther from line2's first point, with ties going to the lower X, and the end is line2's
        /// end farther from that start. For example, line1 (0,0)-(2,0) and line2 (2,0)-(5,0) give
        /// pt3 (2,0), so the start is (0,0) and the end is (5,0).
        /// </summary>
        public Line MergeSequenceLine(Curve line1, Curve line2)
        {
            var pt1 = line1.GetEndPoint(0);
            var pt2 = line1.GetEndPoint(1);

            var pt3 = line2.GetEndPoint(0);
            var pt4 = line2.GetEndPoint(1);

            var dist1 = pt3.DistanceTo(pt1);
            var dist2 = pt3.DistanceTo(pt2);
            XYZ sPoint;
            if (dist1 > dist2)
            {
                sPoint = pt1;
            }
            else if (dist1 < dist2)
            {
                sPoint = pt2;
            }
            else
            {
                if (pt1.X < pt2.X)
                {
                    sPoint = pt1;
                }
                else
                {
                    sPoint = pt2;
                }
            }
            dist1 = sPoint.DistanceTo(pt3);
            dist2 = sPoint.DistanceTo(pt4);

            XYZ ePoint;
            // The end of line2 farther from that start becomes the end point, so a line merged
            // with itself keeps its own two ends.
            if (dist1 > dist2)
            {
                ePoint = pt3;
            }
            else if (dist1 < dist2)
            {
                ePoint = pt4;
            }
            else
            {
                if (pt3.X < pt4.X)
                {
                    ePoint = pt3;
                }
                else
                {
                    ePoint = pt4;
                }
            }
            var list = new List<XYZ>();
            list.Add(sPoint);
            list.Add(ePoint);
            // The result always runs from the point with greater X (greater Y when X is equal) to
            // the other, so the example becomes (5,0) to (0,0). Line.CreateBound throws if both
            // points coincide.
            list = list.OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            return Line.CreateBound(list[1], list[0]);
        }

        /// <summary>
        /// Reads an element id from the filled region type's name: the text after the first space
        /// is parsed as an integer and resolved. A name without a space, or with non-numeric text
        /// after it, throws.
        /// </summary>
        private FamilyInstance GetFamilyInstance(Document doc, FilledRegion filledRegion)
        {
            var filledType = (FilledRegionType)doc.GetElement(filledRegion.GetTypeId());
            char[] delimiterChars = { ' ' };
            var deviceId = filledType.Name.Split(delimiterChars, 2)[1];
            return (FamilyInstance)doc.GetElement(new ElementId(int.Parse(deviceId)));
        }

        /// <summary>
        /// Walks from topLine to edges that have an endpoint on the current edge and whose angle to
        /// it, rounded to 0.1 degrees, is 0 or above 175. Each edge added becomes the current edge.
        /// Passes repeat until one adds nothing, which must happen because every continuing pass
        /// grows the list. The last item is the far end of the chain, or topLine itself when
        /// nothing joins.
        /// </summary>
        public List<Curve> GetLastSequence(List<Curve> cornerLines, Curve topLine)
        {
            var sequence = new List<Curve>();
            sequence.Add(topLine);
            var mCurve = topLine;
            bool add;
            do
            {
                add = false;
                foreach (var curve in cornerLines)
                {
                    if (!sequence.Contains(curve))
                    {
                        if (Util.IsZero(mCurve.Distance(curve.GetEndPoint(0))) || Util.IsZero(mCurve.Distance(curve.GetEndPoint(1))))
                        {
                            var uMCurve = (mCurve as Line).Direction.Normalize();
                            var ucurve = (curve as Line).Direction.Normalize();

                            double angle = uMCurve.AngleTo(ucurve) * 180 / Math.PI;
                            angle = Math.Round(angle, 1);

                            if (angle > 175 || angle == 0)
                            {
                                sequence.Add(curve);
                                add = true;
                                mCurve = curve;
                            }
                        }
                    }
                }
            } while (add);

            return sequence;
        }

        /// <summary>
        /// Collects edges other than lastLine that have an endpoint on lastLine. Of the first two,
        /// it returns the one farther from topLine's midpoint (the second on a tie); with one edge
        /// it returns that edge, and with none First throws.
        /// </summary>
        public Curve GetDimensionLine(Document doc, List<Curve> cornerLines, Curve lastLine, Curve topLine)
        {
            var standardDir = (topLine as Line).Direction.Normalize();
            var tmp = new List<Curve>();

            foreach (Curve line in cornerLines)
            {
                if (line != lastLine)
                {
                    var point1 = line.GetEndPoint(0);
                    var point2 = line.GetEndPoint(1);

                    if (Math.Round(lastLine.Distance(point1), 9) == 0 || Math.Round(lastLine.Distance(point2), 9) == 0)
                    {
                        tmp.Add(line);
                    }
                }
            }

            var midPoint = topLine.Evaluate(0.5, false);
            if (tmp.Count > 1)
            {
                if (tmp[0].Distance(midPoint) > tmp[1].Distance(midPoint))
                {
                    return tmp[0];
                }
                else
                {
                    return tmp[1];
                }
            }
            return tmp.First();
        }

        /// <summary>
        /// Determine whether the specified vectors are parallel.
        /// </summary>
        /// <param name="p">Vector P</param>
        /// <param name="q">Vector Q</param>
        /// <returns>True if the vectors are parallel, otherwise false.</returns>
        public static bool IsParallel(XYZ p, XYZ q)
        {
            // Opposite vectors also count as parallel, and a zero vector is parallel to every
            // vector, since both give a zero cross product.
            return p.CrossProduct(q).IsZeroLength();
        }
    }
}
