/*
 * Draws a half coverage pattern as filled regions in the active view, centred on CenterPoint.
 * CreateBeamPatterns runs the steps in order: a center profile for the highest-Order beam, an
 * optional semicircular middle band, wedges between rays clipped by a rectangle, and bottom pieces
 * for beams with Index 1 and 5. Each step draws temporary detail curves as construction lines,
 * intersects them to find loop corners, and deletes them once every region exists. The finished
 * regions are layered, grouped, rotated about CenterPoint and, if TagBeams is set, tagged.
 */
using Autodesk.Revit.DB;
using LorneDex.Common.Interfaces;
using LorneDex.Tools.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorneDex.Tools.ExternalCommands
{
    public class HalfPatternFormer : BasePatternFormer
    {
        /// <summary>
        /// Origin of every ray, arc, rectangle offset and tag position, so it must be set before
        /// CreateBeamPatterns runs.
        /// </summary>
        public XYZ CenterPoint { get; set; }

        /// <summary>
        /// Builds all regions for one size; elementId is passed to every region and brought to the
        /// front, and rotationAngle is in degrees.
        /// </summary>
        public void CreateBeamPatterns(ISizeInfo sizeInfo, int elementId, int rotationAngle)
        {
            Document document;
            View activeView;
            List<IBeamConfig> beams;
            double radialExtentForBeam;
            PatternProfile patternProfile;
            XYZ offsetPoint;
            RectangleProfile rectProfile;
            List<DetailCurve> detailCurves;
            detailCurves = new List<DetailCurve>();
            document = ActiveUIDocument.Document;
            activeView = ActiveUIDocument.ActiveGraphicalView;
            // Beams with Order or CentralAngle of zero or less take no part in the upper pattern;
            // sorting by Order makes the last entry the center beam.
            beams = sizeInfo
                .Beams
                .Where(b => b.Order > 0 && b.CentralAngle > 0)
                .OrderBy(b => b.Order)
                .ToList();

            //Calculate the distance of coverage
            radialExtentForBeam = Math.Ceiling(
                Math.Sqrt(
                    (sizeInfo.CoverageX) * (sizeInfo.CoverageX) +
                    sizeInfo.CoverageY * sizeInfo.CoverageY));

            //Create the center beam
            patternProfile = CreateCenterPattern(beams, elementId);

            // Shifts the center up by the center beam's RectY2; the rectangle is built from this
            // point and the bottom pieces take the ends of their straight edge from it.
            offsetPoint = CenterPoint.Add(new XYZ(0, patternProfile.BeamConfig.RectY2, 0));

            //Create Rectangle profile
            rectProfile = RectangleProfile.CreateProfileForHalfPattern(document, activeView, offsetPoint, sizeInfo);

            //Create the middle beams
            List<IBeamConfig> midBeams = beams
                .Where(bi => bi.Index != patternProfile.BeamConfig.Index)
                .ToList();

            // Beams with Radius of zero or less drop out here, so they fall through to the ray
            // wedges below unless their Index is 1 or 5.
            midBeams = midBeams.Where(bi => bi.Radius > 0).ToList();
            // Returns null when no middle beam remains, and every later use checks for that.
            FilledRegionHandler middlePattern = CreateMiddlePatterns(patternProfile, midBeams, elementId);

            //Create the rest beams
            beams = beams
                .Where(bi => bi.Index != patternProfile.BeamConfig.Index)
                .ToList();

            // Contains matches the same objects taken from sizeInfo.Beams, so exactly the middle
            // beams are removed.
            beams = beams
                .Where(bi => !(midBeams.Contains(bi)))
                .ToList();

            // Index 1 and 5 are drawn by the bottom pass, so they are kept out of the upper
            // wedges.
            beams = beams
                .Where(bi => bi.Index != 1 && bi.Index != 5)
                .ToList();

            // N beams give N+1 rays of length twice the coverage diagonal, e.g. CoverageX 3 and
            // CoverageY 4 give a diagonal of 5 and rays 10 long, long enough to reach the
            // rectangle.
            foreach (XYZ p in GetCirclePoints(CenterPoint, radialExtentForBeam * 2, beams))
            {
                // Z is forced to 0 to match the ray ends, which GetPointOnCircle always puts at Z
                // 0.
                Line line = Line.CreateBound(new XYZ(CenterPoint.X, CenterPoint.Y, 0), p);
                DetailCurve detailCurve = document.Create.NewDetailCurve(activeView, line);
                detailCurves.Add(detailCurve);
            }

            FilledRegionHandler patternBeam;
            // When a middle band exists, the wedges start at its semicircle; otherwise they start
            // at the center profile.
            patternBeam = CreateRegionWithLine(
                rectProfile.Curves,
                middlePattern != null ? middlePattern.MiddleCurves : patternProfile.Curves,
                detailCurves,
                beams,
                elementId
                );

            //Create the rest bottom beams
            List<DetailCurve> detailCurvesY;
            detailCurvesY = new List<DetailCurve>();
            // This set is taken afresh from sizeInfo.Beams in stored order and without the
            // Order/CentralAngle filter; Index 2 only supplies a ray between the two bottom
            // pieces.
            beams = sizeInfo
                .Beams
                .Where(bi => bi.Index == 1 || bi.Index == 2 || bi.Index == 5)
                .ToList();
            foreach (XYZ p in GetCirclePoints(CenterPoint, radialExtentForBeam * 2, beams))
            {
                Line line = Line.CreateBound(new XYZ(CenterPoint.X, CenterPoint.Y, 0), p);
                DetailCurve detailCurve = document.Create.NewDetailCurve(activeView, line);
                detailCurvesY.Add(detailCurve);
            }

            FilledRegionHandler patternBeamY;
            // The center profile is the inner edge here even when a middle band exists.
            patternBeamY = CreateBottomRegionWithLine(
                offsetPoint,
                rectProfile.Curves,
                patternProfile.Curves,
                detailCurvesY,
                beams,
                elementId
                );

            //Bring to front
            if (middlePattern != null)
            {
                // Each call puts its element on top, so the final stacking is elementId's element,
                // then the center region, then the middle regions, then the rest.
                foreach (ElementId middleRegion in middlePattern.Regions)
                {
                    DetailElementOrderUtils.BringToFront(document, activeView, middleRegion);
                }
            }

            DetailElementOrderUtils.BringToFront(document, activeView, patternProfile.RegionHandler.Regions.First());
            DetailElementOrderUtils.BringToFront(document, activeView, new ElementId(elementId));

            // Construction curves are deleted only now, because every region pass above intersects
            // them.
            patternProfile.ClearCurves(document);
            rectProfile.ClearCurves(document);
            ClearCurves(document, detailCurves);
            ClearCurves(document, detailCurvesY);

            if (middlePattern != null)
            {
                ClearCurves(document, middlePattern.MiddleCurves);
            }

            // Regenerates so the deletions and new regions are applied to the document before the
            // group is formed.
            document.Regenerate();

            // The group holds only filled regions; elementId's element is not in it and so is not
            // rotated.
            List<ElementId> groupElementIds = new List<ElementId>();
            groupElementIds.AddRange(patternProfile.RegionHandler.Regions);
            if (middlePattern != null)
            {
                groupElementIds.AddRange(middlePattern.Regions);
            }
            groupElementIds.AddRange(patternBeam.Regions);
            groupElementIds.AddRange(patternBeamY.Regions);

            Group g = document.Create.NewGroup(groupElementIds);

            if (rotationAngle != 0)
            {
                // The axis points down (-Z), so a positive angle turns clockwise in plan; 90
                // degrees becomes π/2 radians.
                var axis = Line.CreateUnbound(CenterPoint, -XYZ.BasisZ);
                ElementTransformUtils.RotateElement(document, g.Id, axis, Math.PI * rotationAngle / 180);
            }


            // Tags are placed after rotation, and each handler is given the center and angle to
            // place them to match.
            if (TagBeams)
            {
                //Place tags
                patternProfile.RegionHandler.PlaceTagOnRegions(sizeInfo.Beams, CenterPoint, rotationAngle);
                if (middlePattern != null)
                {
                    middlePattern.PlaceTagOnRegions(sizeInfo.Beams, CenterPoint, rotationAngle);
                }
                patternBeam.PlaceTagOnRegions(sizeInfo.Beams, CenterPoint, rotationAngle);
                patternBeamY.PlaceTagOnRegions(sizeInfo.Beams, CenterPoint, rotationAngle);
            }
        }

        /// <summary>
        /// Takes the highest-Order beam, builds its profile at CenterPoint, fills it and stores the
        /// handler on the profile so the caller can layer, group and tag it.
        /// </summary>
        private PatternProfile CreateCenterPattern(List<IBeamConfig> beams, int elementId)
        {
            Document document;
            View activeView;
            IBeamConfig beamCenter;
            document = ActiveUIDocument.Document;
            activeView = ActiveUIDocument.ActiveGraphicalView;
            //Calculate the profile of the center beam
            beamCenter = beams.Where(b => b.Order > 0).OrderBy(b => b.Order).ToList().Last();

            PatternProfile centerPattern = PatternProfile.CreateProfile(document, activeView, CenterPoint, beamCenter);
            FilledRegionHandler regionHandlerCenter = new FilledRegionHandler(ActiveUIDocument);
            var centerRegionId = regionHandlerCenter.CreateRegionWithArc(
                beamCenter,
                beamCenter.GetTagPosition(CenterPoint),
                elementId,
                centerPattern.GetLoop());
            // CreateRegionWithArc returns the new id, so the caller records it in Regions.
            regionHandlerCenter.Regions.Add(centerRegionId);
            centerPattern.RegionHandler = regionHandlerCenter;
            return centerPattern;
        }

        /// <summary>
        /// Fills the band between the center profile and a semicircle, one wedge per middle beam,
        /// and hands the semicircle back through MiddleCurves.
        /// </summary>
        private FilledRegionHandler CreateMiddlePatterns(
            PatternProfile centerPattern,
            List<IBeamConfig> beams,
            int elementId)
        {
            Document document;
            View activeView;
            document = ActiveUIDocument.Document;
            activeView = ActiveUIDocument.ActiveGraphicalView;
            if (beams.Count > 0)
            {
                List<DetailCurve> middleCurves = new List<DetailCurve>();
                List<DetailCurve> curveList = new List<DetailCurve>();

                //Create an arc with the radius of the first beam
                var radiusOfRect = beams.First().Radius;
                // Rays run to twice the arc radius so each one crosses the semicircle; every
                // middle wedge uses the first middle beam's radius.
                List<XYZ> circlePoints = GetCirclePoints(
                   CenterPoint,
                   radiusOfRect * 2,
                   beams);
                //Create the middle line 
                Curve arcCurve = Arc.Create(
                    Plane.CreateByNormalAndOrigin(XYZ.BasisZ, CenterPoint),
                    radiusOfRect,
                    0,
                    Math.PI
                    );

                //Create middle circle
                DetailCurve middleArc = document.Create.NewDetailCurve(activeView, arcCurve);
                // The arc spans 0 to π about Z, the half on the +Y side of CenterPoint; it is kept
                // because it is the outer edge here and the inner edge of the later wedges.
                middleCurves.Add(middleArc);

                //Create Coverage points
                foreach (XYZ p in circlePoints)
                {
                    Line line = Line.CreateBound(new XYZ(CenterPoint.X, CenterPoint.Y, 0), p);
                    DetailCurve detailCurve = document.Create.NewDetailCurve(activeView, line);
                    curveList.Add(detailCurve);
                }

                // Argument roles shift: the semicircle is passed as the outer (rectangle) curves
                // and the center profile as the inner curves.
                FilledRegionHandler middlePattern = CreateRegionWithArc(
                    middleCurves,
                    centerPattern.Curves,
                    curveList,
                    beams,
                    elementId);

                middlePattern.MiddleCurves = middleCurves;
                // Only the rays are deleted here; the semicircle stays until CreateBeamPatterns
                // has built the later wedges from it.
                ClearCurves(document, curveList);
                return middlePattern;
            }
            return null;
        }

        /// <summary>
        /// Ray i ends at beam i's StartAngle+CentralAngle and a closing ray ends at the last beam's
        /// StartAngle; for beams A (start 60, central 30) and B (start 30, central 30) the rays
        /// point to 90, 60 and 30 degrees, so wedge 0 spans A and wedge 1 spans B.
        /// </summary>
        private List<XYZ> GetCirclePoints(XYZ center, double radius, List<IBeamConfig> beams)
        {
            var points = new List<XYZ>();
            foreach (IBeamConfig b in beams)
            {
                points.Add(b.GetPointOnCircle(center, radius, true));
            }
            points.Add(beams.Last().GetPointOnCircle(center, radius, false));
            return points;
        }

        /// <summary>
        /// For each pair of neighbouring rays, builds a closed loop from the inner curve out to the
        /// rectangle and fills it as beams[i].
        /// </summary>
        private FilledRegionHandler CreateRegionWithLine(
            List<DetailCurve> rectangleCurves,
            List<DetailCurve> middleCurves,
            List<DetailCurve> circleCurves,
            List<IBeamConfig> beams,
            int elementId)
        {
            FilledRegionHandler regionHandler = new FilledRegionHandler(ActiveUIDocument);

            //0,1 , 1,2 2,3
            for (int i = 0; i < circleCurves.Count - 1; i++)
            {
                // Hits 1 and 2 lie on the inner curves and hits 3 and 4 on the rectangle, for rays
                // i and i+1; each result is used as a point and the curve it lies on.
                var intersection1 = GetIntersectionPoint(
                    middleCurves,
                    circleCurves[i].GeometryCurve);

                var intersection2 = GetIntersectionPoint(
                    middleCurves,
                    circleCurves[i + 1].GeometryCurve);

                var intersection3 = GetIntersectionPoint(
                    rectangleCurves,
                    circleCurves[i].GeometryCurve);

                var intersection4 = GetIntersectionPoint(
                    rectangleCurves,
                    circleCurves[i + 1].GeometryCurve);

                //Find the intersect point
                IntersectionResultArray results;
                List<CurveLoop> regionLoop = new List<CurveLoop>();
                CurveLoop loop = new CurveLoop();
                // The two rectangle hits are compared to tell whether they lie on the same
                // rectangle edge (Equal) or on edges that meet at a corner (Overlap).
                SetComparisonResult result = intersection3.Item2.Intersect(intersection4.Item2, out results);

                // Both rays end on the same edge, so the loop is a four-sided piece: out along ray
                // i, along the edge, back along ray i+1, then an arc along the inner curve.
                if (result == SetComparisonResult.Equal)
                {
                    Line firstLine = Line.CreateBound(
                        intersection1.Item1,
                        intersection3.Item1);

                    Line secondLine = Line.CreateBound(
                        intersection3.Item1,
                        intersection4.Item1);

                    Line thirdLine = Line.CreateBound(intersection4.Item1, intersection2.Item1);

                    // The chord midpoint lies off the inner curve; projecting it onto the curve
                    // that ray i+1 hit gives a third point on that curve, so the arc follows it.
                    var mid = 0.5 * (intersection2.Item1 + intersection1.Item1);
                    mid = intersection2.Item2.Project(mid).XYZPoint;
                    Arc lastArc = Arc.Create(
                        intersection2.Item1,
                        intersection1.Item1,
                        mid
                        );

                    loop.Append(firstLine);
                    loop.Append(secondLine);
                    loop.Append(thirdLine);
                    loop.Append(lastArc);
                }
                else if (result == SetComparisonResult.Overlap)
                {
                    // The last intersection result is kept as the rectangle corner between the two
                    // edges.
                    XYZ intersectPoint = null;
                    foreach (var intersectResult in results)
                    {
                        intersectPoint = ((IntersectionResult)intersectResult).XYZPoint;
                    }


                    Line firstLine = Line.CreateBound(
                        intersection1.Item1,
                        intersection3.Item1);

                    Line secondLine = Line.CreateBound(
                        intersection3.Item1,
                        intersectPoint);

                    Line thirdLine = null;
                    try
                    {
                        thirdLine = Line.CreateBound(intersectPoint, intersection4.Item1);
                    }
                    catch (Exception)
                    {
                        //Ignore creation error, intersectPoint may be 
                        //equal to intersection4.Item1
                    }

                    Line fourthLine = Line.CreateBound(intersection4.Item1, intersection2.Item1);

                    var mid = 0.5 * (intersection2.Item1 + intersection1.Item1);
                    mid = intersection2.Item2.Project(mid).XYZPoint;
                    Arc lastArc = Arc.Create(
                        intersection2.Item1,
                        intersection1.Item1,
                        mid
                        );

                    loop.Append(firstLine);
                    loop.Append(secondLine);

                    if (thirdLine != null)
                    {
                        loop.Append(thirdLine);
                    }

                    loop.Append(fourthLine);
                    loop.Append(lastArc);
                }

                // A pair whose rectangle edges give neither Equal nor Overlap leaves the loop
                // empty and gets no region.
                if (loop.Count() != 0)
                {
                    regionLoop.Add(loop);
                    regionHandler.CreateRegion(
                        beams[i],
                        beams[i].GetTagPosition(CenterPoint),
                        elementId,
                        regionLoop);
                }
            }
            return regionHandler;
        }

        /// <summary>
        /// Builds the two bottom pieces, for Index 1 and 5, each bounded by a straight edge at the
        /// offset level, the rectangle and the center profile.
        /// </summary>
        private FilledRegionHandler CreateBottomRegionWithLine(
            XYZ offsetPoint,
            List<DetailCurve> rectangleCurves,
            List<DetailCurve> middleCurves,
            List<DetailCurve> circleCurves,
            List<IBeamConfig> beams,
            int elementId)
        {
            Document document = ActiveUIDocument.Document;
            FilledRegionHandler regionHandler = new FilledRegionHandler(ActiveUIDocument);
            //0,1 , 1,2 2,3
            for (int i = 0; i < circleCurves.Count - 1; i++)
            {
                // The Index 2 beam and any other index create no region here.
                if (beams[i].Index == 1 || beams[i].Index == 5)
                {
                    XYZ pointA;
                    XYZ pointB;
                    Curve firstRay;
                    Curve secondRay;
                    //RectX1 is left side, RectX2 is right side            
                    if (beams[i].Index == 1)
                    {
                        // Index 1 and 5 mirror each other, so the edge ends and ray roles swap to
                        // keep the loop in one continuous order.
                        pointA = offsetPoint.Add(new XYZ(beams[i].RectX2, 0, 0));  //Right side
                        pointB = offsetPoint.Add(new XYZ(beams[i].RectX1, 0, 0));  //Left side
                        firstRay = circleCurves[i].GeometryCurve;
                        secondRay = circleCurves[i + 1].GeometryCurve;
                    }
                    else
                    {
                        pointA = offsetPoint.Add(new XYZ(beams[i].RectX1, 0, 0));//Left side                        
                        pointB = offsetPoint.Add(new XYZ(beams[i].RectX2, 0, 0));//Right side
                        firstRay = circleCurves[i + 1].GeometryCurve;
                        secondRay = circleCurves[i].GeometryCurve;
                    }

                    var intersection1 = GetIntersectionPoint(rectangleCurves, firstRay);
                    var intersection2 = GetIntersectionPoint(rectangleCurves, secondRay);

                    //Find the intersect point
                    IntersectionResultArray results;
                    List<CurveLoop> regionLoop = new List<CurveLoop>();
                    CurveLoop loop = new CurveLoop();
                    // A loop is built only in the Overlap case, where the two rays hit rectangle
                    // edges that meet at a corner.
                    SetComparisonResult result = intersection1.Item2.Intersect(intersection2.Item2, out results);
                    var middleIntersection1 = GetIntersectionPoint(middleCurves, firstRay);
                    var middleIntersection2 = GetIntersectionPoint(middleCurves, secondRay);

                    if (result == SetComparisonResult.Overlap)
                    {
                        Line firstLine = Line.CreateBound(
                           pointA,
                           pointB);

                        Line secondLine = Line.CreateBound(
                           pointB,
                           intersection2.Item1);

                        Line thirdLine = Line.CreateBound(
                            intersection2.Item1,
                            middleIntersection2.Item1);

                        var mid = 0.5 * (middleIntersection2.Item1 + middleIntersection1.Item1);
                        mid = middleIntersection2.Item2.Project(mid).XYZPoint;
                        Arc lastArc = Arc.Create(
                            middleIntersection2.Item1,
                            middleIntersection1.Item1,
                            mid);

                        Line fifthLine = Line.CreateBound(
                            middleIntersection1.Item1,
                            pointA);

                        // Loop order: pointA to pointB, out to the rectangle on the second ray, in
                        // to the profile, along the profile by arc, then back to pointA.
                        loop.Append(firstLine);
                        loop.Append(secondLine);
                        loop.Append(thirdLine);
                        loop.Append(lastArc);
                        loop.Append(fifthLine);
                    }

                    if (loop.Count() != 0)
                    {
                        regionLoop.Add(loop);
                        regionHandler.CreateRegion(
                            beams[i],
                            beams[i].GetTagPosition(CenterPoint),
                            elementId,
                            regionLoop);
                    }
                }
            }
            return regionHandler;
        }

        /// <summary>
        /// Like CreateRegionWithLine, but the outer edge is an arc through the outer curve, so each
        /// wedge is a ring sector between two curves.
        /// </summary>
        private FilledRegionHandler CreateRegionWithArc(
            List<DetailCurve> rectangleCurves,
            List<DetailCurve> middleCurves,
            List<DetailCurve> circleCurves,
            List<IBeamConfig> beams,
            int elementId)
        {
            FilledRegionHandler regionHandler = new FilledRegionHandler(ActiveUIDocument);

            //0,1 , 1,2 2,3
            for (int i = 0; i < circleCurves.Count - 1; i++)
            {
                var intersection1 = GetIntersectionPoint(
                    middleCurves,
                    circleCurves[i].GeometryCurve);

                var intersection2 = GetIntersectionPoint(
                    middleCurves,
                    circleCurves[i + 1].GeometryCurve);

                var intersection3 = GetIntersectionPoint(
                     rectangleCurves,
                     circleCurves[i].GeometryCurve);

                var intersection4 = GetIntersectionPoint(
                     rectangleCurves,
                    circleCurves[i + 1].GeometryCurve);

                //Find the intersect point
                IntersectionResultArray results;
                List<CurveLoop> regionLoop = new List<CurveLoop>();
                CurveLoop loop = new CurveLoop();
                SetComparisonResult result = intersection3.Item2.Intersect(intersection4.Item2, out results);
                if (result == SetComparisonResult.Overlap)
                {
                    Line firstLine = Line.CreateBound(
                       intersection1.Item1,
                       intersection3.Item1);

                    var mid1 = 0.5 * (intersection3.Item1 + intersection4.Item1);
                    // Projects onto the first outer curve; with the one-semicircle list from
                    // CreateMiddlePatterns, this puts the third point on that arc.
                    mid1 = rectangleCurves[0].GeometryCurve.Project(mid1).XYZPoint;
                    Arc firstArc = Arc.Create(
                        intersection3.Item1,
                        intersection4.Item1,
                        mid1
                        );                    

                    Line secondLine = Line.CreateBound(
                        intersection4.Item1,
                        intersection2.Item1);

                    var mid2 = 0.5 * (intersection2.Item1 + intersection1.Item1);
                    mid2 = intersection2.Item2.Project(mid2).XYZPoint;
                    Arc secondArc = Arc.Create(
                        intersection2.Item1,
                        intersection1.Item1,
                        mid2
                        );

                    loop.Append(firstLine);
                    loop.Append(firstArc);                                        
                    loop.Append(secondLine);
                    loop.Append(secondArc);                    
                }

                if (loop.Count() != 0)
                {
                    regionLoop.Add(loop);
                    var regionId = regionHandler.CreateRegionWithArc(
                        beams[i],
                        beams[i].GetTagPosition(CenterPoint),
                        elementId,
                        regionLoop);

                    // CreateRegionWithArc returns the id, so it is added to Regions here for
                    // layering and grouping.
                    regionHandler.Regions.Add(regionId);
                }
            }
            return regionHandler;
        }

    }
}
