/*
 * Exercises the pattern commands on documents drawn by Drawing: dimensioning, toggling a beam,
 * collecting linked regions, loading families and the two pick filters. Each test gets a new
 * PatternTests instance under xUnit, and so a new UIApplication with a new empty document, so
 * drawings never carry over from one test to the next.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LorneDex.Common.Enums;
using LorneDex.Tools.ExternalCommands;
using Xunit;

namespace LorneDex.Tests
{
    public class PatternTests
    {
        /// <summary>
        /// Making the UIApplication also makes it the one that ExternalEvent.Create hands to new
        /// events.
        /// </summary>
        private readonly UIDocument _uiDoc = new UIApplication().ActiveUIDocument;

        private Document Doc => _uiDoc.Document;

        [Fact]
        public void DimensionsGoOnceOnTheTopAndSideInTheChosenUnit()
        {
            FamilyInstance device = Drawing.PlaceDevice(_uiDoc, new XYZ(5, 5, 0), 10);
            FilledRegion region = PatternInfo.CollectRegions(Doc)[0].Region;
            var dimensionEvent = new CreateDimensionEvent(Doc) { UnitType = UnitTypes.Meter };
            // Before any dimension exists, GetUnitType gives null; the last assert shows that it
            // reports Meter once the dimensions are made.
            Assert.Null(dimensionEvent.GetUnitType(_uiDoc, region));

            // Running the event twice checks that it does not add duplicates: exactly two
            // dimensions must remain, one on the top and one on the side.
            dimensionEvent.Execute(_uiDoc, new List<FamilyInstance> { device }, PatternInfo.CollectRegions(Doc));
            dimensionEvent.Execute(_uiDoc, new List<FamilyInstance> { device }, PatternInfo.CollectRegions(Doc));

            var dimensions = new FilteredElementCollector(Doc).OfClass(typeof(Dimension)).Cast<Dimension>().ToList();
            // The first reference of each dimension is its helper detail curve. Each helper must
            // be drawn with invisible lines and must join the region's group.
            var helpers = dimensions.Select(d => (DetailCurve)Doc.GetElement(d.References.Cast<Reference>().First().ElementId)).ToList();
            ICollection<ElementId> groupMembers = ((Group)Doc.GetElement(region.GroupId)).GetMemberIds();
            Assert.Equal(2, dimensions.Count);
            Assert.All(dimensions, d => Assert.Equal(BaseDimensionEvent.MeterAnnotation, d.Name));
            Assert.All(dimensions, d => Assert.Equal(UnitTypeId.Meters, d.DimensionType.GetUnitsFormatOptions().GetUnitTypeId()));
            Assert.All(helpers, h => Assert.Equal("<Invisible lines>", h.LineStyle.Name));
            Assert.All(helpers, h => Assert.Contains(h.Id, groupMembers));
            // With center (5,5) and halfSide 10, the four squares together span -5 to 15 on both
            // axes. So each helper is 20 long, not the 10 of one square, and the top helper lies
            // at y = 15.
            Assert.All(helpers, h => Assert.Equal(20, h.GeometryCurve.Length, 6));
            Assert.Contains(helpers, h => ((Line)h.GeometryCurve).Direction.IsAlmostEqualTo(-XYZ.BasisX) && h.GeometryCurve.GetEndPoint(0).Y == 15);
            Assert.Contains(helpers, h => ((Line)h.GeometryCurve).Direction.IsAlmostEqualTo(-XYZ.BasisY));
            Assert.Equal(UnitTypes.Meter, dimensionEvent.GetUnitType(_uiDoc, region));
        }

        [Fact]
        public void DimensionsSpanATopAndSideEdgeThatHaveNoCollinearNeighbour()
        {
            // A single 20 by 12 rectangle centred on the origin, whose edges continue no other
            // edge; the top and side dimensions must measure exactly those edges.
            CurveLoop rectangle = Drawing.Loop(new XYZ(-10, -6, 0), new XYZ(10, -6, 0), new XYZ(10, 6, 0), new XYZ(-10, 6, 0));
            FamilyInstance device = Drawing.PlaceDevice(_uiDoc, XYZ.Zero, new List<CurveLoop> { rectangle });
            var dimensionEvent = new CreateDimensionEvent(Doc) { UnitType = UnitTypes.Feet };

            dimensionEvent.Execute(_uiDoc, new List<FamilyInstance> { device }, PatternInfo.CollectRegions(Doc));

            var helpers = new FilteredElementCollector(Doc).OfClass(typeof(Dimension)).Cast<Dimension>()
                .Select(d => ((DetailCurve)Doc.GetElement(d.References.Cast<Reference>().First().ElementId)).GeometryCurve).ToList();
            // Lengths are sorted before comparing, so the order in which the dimensions were made
            // does not matter: 12 is the side and 20 the top.
            Assert.Equal(new[] { 12.0, 20.0 }, helpers.Select(h => h.Length).OrderBy(l => l));
        }

        [Fact]
        public void ToggledBeamIsOffAndStillLinkedToItsDevice()
        {
            FamilyInstance device = Drawing.PlaceDevice(_uiDoc, XYZ.Zero, 10);
            // Mark "3" is the square turned 180 degrees about the device.
            FilledRegion region = PatternInfo.CollectRegions(Doc).First(p => p.Region.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString() == "3").Region;
            var toggleBeamEvent = new ToggleBeamEvent();

            toggleBeamEvent.Execute(Doc, region);

            List<PatternInfo> regions = PatternInfo.CollectRegions(Doc);
            // After the toggle, all four regions still resolve to the device's id, and
            // GetToggledBeam reports only mark 3.
            Assert.Equal(4, regions.Count(p => p.BmaId == device.Id.IntegerValue));
            Assert.Equal(new[] { "3" }, toggleBeamEvent.GetToggledBeam(Doc, regions, device.Id.IntegerValue));
        }

        [Fact]
        public void RegionsAreLinkedOnlyThroughADeviceIdOfABma360()
        {
            FamilyInstance device = Drawing.PlaceDevice(_uiDoc, XYZ.Zero, 10);
            FamilySymbol tagType = FamilyLoader.LoadFamilySymbol(Doc, "Tag", FamilyLoader.TagFamilyName, null);
            // Adds a tag instance, which is not a BMA360 device, and two ungrouped regions that
            // copy the first region's boundary. One uses the type "Solid Black", which carries no
            // device id; the other is named like a LorneDex region but carries the tag's id.
            // CollectRegions must skip both.
            Drawing.InTransaction(Doc, () =>
            {
                FamilyInstance tag = Doc.Create.NewFamilyInstance(XYZ.Zero, tagType, _uiDoc.ActiveView);
                var loop = ((FilledRegion)Doc.GetElement(PatternInfo.CollectRegions(Doc)[0].Region.Id)).GetBoundaries()[0];
                Drawing.AddRegion(_uiDoc, "Solid Black", 1, loop);
                return Drawing.AddRegion(_uiDoc, $"LorneDex_1 {tag.Id.IntegerValue}", 1, loop);
            });

            List<PatternInfo> regions = PatternInfo.CollectRegions(Doc);

            Assert.Equal(4, regions.Count);
            Assert.All(regions, p => Assert.Equal(device.Id.IntegerValue, p.BmaId));
            Assert.All(regions, p => Assert.Equal(p.Region.GroupId.IntegerValue, p.GroupId));
            Assert.All(regions, p => Assert.NotEqual(ElementId.InvalidElementId, p.Region.GroupId));
        }

        [Fact]
        public void FamilyLoaderGivesTheNamedActiveTypeOrNullWithoutItsFile()
        {
            FamilySymbol symbol = FamilyLoader.LoadFamilySymbol(Doc, "Full 20x20", FamilyLoader.DeviceFamilyName, null);

            Assert.Equal("Full 20x20", symbol.Name);
            Assert.Equal(FamilyLoader.DeviceFamilyName, symbol.FamilyName);
            Assert.True(symbol.IsActive);
            // Loading the same name twice must give the very same symbol object; a family with no
            // file gives null instead of throwing.
            Assert.Same(symbol, FamilyLoader.LoadFamilySymbol(Doc, "Full 20x20", FamilyLoader.DeviceFamilyName, null));
            Assert.Null(FamilyLoader.LoadFamilySymbol(Doc, "Full 20x20", "NoSuchFamily", null));
        }

        [Fact]
        public void FiltersLetPickOnlyListedGroupsAndFilledRegions()
        {
            Drawing.PlaceDevice(_uiDoc, XYZ.Zero, 10);
            FilledRegion region = PatternInfo.CollectRegions(Doc)[0].Region;
            Element group = Doc.GetElement(region.GroupId);
            // The region's id is listed too, but the region is still refused below, so being
            // listed is not enough: the element must also be a group.
            var groupFilter = new GroupFilter(new List<int> { group.Id.IntegerValue, region.Id.IntegerValue });
            var selectionFilter = new SelectionFilter();

            Assert.True(groupFilter.AllowElement(group));
            Assert.False(groupFilter.AllowElement(region));
            Assert.False(new GroupFilter(new List<int>()).AllowElement(group));
            // AllowReference refuses every reference in both filters, so only whole-element picks
            // can pass.
            Assert.False(groupFilter.AllowReference(new Reference(group), XYZ.Zero));
            Assert.True(selectionFilter.AllowElement(region));
            Assert.False(selectionFilter.AllowElement(group));
            Assert.False(selectionFilter.AllowReference(new Reference(region), XYZ.Zero));
        }
    }
}
