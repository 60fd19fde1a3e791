/*
 * Draws a beam coverage pattern in the active view. Temporary detail lines trace a rectangle and
 * one ray per beam from the center. Each wedge between two consecutive rays, clipped to the
 * rectangle, becomes a filled region for that beam. CreateBeamPatterns drives the flow:
 * GetCirclePoints gives the ray ends, and CreateByDetailCurve builds one closed loop per wedge and
 * hands it to a FilledRegionHandler. The temporary lines are then deleted, and the regions are
 * grouped, optionally rotated and tagged. The rays and the beam list must stay in the same Order,
 * since wedges and beams are matched by index.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using LorneDex.Common.Interfaces;
using LorneDex.Tools.Helpers;

namespace LorneDex.Tools.ExternalCommands
{
    public class FullPatternFormer : BasePatternFormer
    {
        /// <summary>
        /// Create a superposition of rectangle and circle
        /// </summary>
        /// <param name="centerPoint">Center point</param>
        /// <param name="sizeInfo">Size information about superposition</param>
        /// <param name="elementId">ElementId</param>
        /// <param name="rotationAngle">Angle for rotation</param>
        public void CreateBeamPatterns(XYZ centerPoint, ISizeInfo sizeInfo, int elementId, int rotationAngle)
        {
            Document doc = ActiveUIDocument.Document;
            View view = ActiveUIDocument.ActiveGraphicalView;

            // Only beams with a positive Order make the pattern, in ascending Order, as the rays
            // and the wedges between them go.
            List<IBeamConfig> beams = sizeInfo.Beams.Where(b => b.Order > 0).OrderBy(b => b.Order).ToList();
            // This is the ceiling of the length of (CoverageX, CoverageY): 3 and 4 give 5, while 2
            // and 3 give about 3.61, which rounds up to 4. Rays run from the center out to this
            // radius, and CreateByDetailCurve looks for where each one meets the rectangle.
            double radius = Math.Ceiling(Math.Sqrt(sizeInfo.CoverageX * sizeInfo.CoverageX + sizeInfo.CoverageY * sizeInfo.CoverageY));
            RectangleProfile rectangleProfile = RectangleProfile.CreateProfileForFullPattern(doc, view, centerPoint, sizeInfo);
            List<DetailCurve> circleDetailCurves = new List<DetailCurve>();
            var circlePoints = GetCirclePoints(centerPoint, radius, beams);
            foreach (var point in circlePoints)
            {
                // Each ray starts at the center dropped to Z = 0 and ends at its point on the
                // circle.
                var line = Line.CreateBound(new XYZ(centerPoint.X, centerPoint.Y, 0), point);
                var curve = doc.Create.NewDetailCurve(view, line);
                circleDetailCurves.Add(curve);
            }

            // The rectangle and ray detail curves serve only as input here. They are deleted just
            // below, so the group holds only the filled regions.
            FilledRegionHandler filledRegionHandler = CreateByDetailCurve(centerPoint, rectangleProfile.Curves, circleDetailCurves, beams, elementId);

            rectangleProfile.ClearCurves(doc);
            ClearCurves(doc, circleDetailCurves);
            doc.Regenerate();

            List<ElementId> groupUnit = new List<ElementId>(filledRegionHandler.Regions);

            Group group = doc.Create.NewGroup(groupUnit);

            if (rotationAngle != 0)
            {
                Line axis = Line.CreateUnbound(centerPoint, -XYZ.BasisZ);
                // Degrees become radians, so 90 gives π/2. The axis runs through the center along
                // -Z, so a positive angle turns the group the opposite way to a turn about +Z.
                ElementTransformUtils.RotateElement(doc, group.Id, axis, Math.PI * rotationAngle / 180);
            }

            if (TagBeams)
            {
                // Tags are placed after the rotation and are given the same angle.
                filledRegionHandler.PlaceTagOnRegions(beams, centerPoint, rotationAngle);
            }
        }

        /// <summary>
        /// Returns one point per beam with positive Order, sorted as in CreateBeamPatterns, so ray
        /// i lines up with beams[i].
        /// </summary>
        private List<XYZ> GetCirclePoints(XYZ center, double radius, List<IBeamConfig> beams)
        {
            List<XYZ> points = new List<XYZ>();

            foreach (var beam in beams.Where(b => b.Order > 0).OrderBy(b => b.Order).ToList())
            {
                XYZ pointOnCircle = beam.GetPointOnCircle(center, radius, true);
                points.Add(pointOnCircle);
            }

            // Repeating the first point makes n beams give n + 1 rays, so the last wedge closes
            // from the final ray back to the first. With no such beam, reading points[0] throws.
            points.Add(points[0]);

            return points;
        }
        private FilledRegionHandler CreateByDetailCurve(XYZ centerPoint, List<DetailCurve> rectangleCurves, List<DetailCurve> circleCurves, 
            List<IBeamConfig> beams, int elementId)
        {
            FilledRegionHandler filled = new FilledRegionHandler(ActiveUIDocument);
            // Each pass takes ray count and ray count + 1, so the loop runs once per beam.
            // GetIntersectionPoint gives where a ray meets the rectangle and which side it hits,
            // and comparing the two sides picks the loop shape.
            for (int count = 0; count < circleCurves.Count - 1; count++)
            {
                Tuple<XYZ, Curve> startPointAndCurveOfCurrentDetailCurve = GetIntersectionPoint(rectangleCurves, circleCurves[count].GeometryCurve);
                Tuple<XYZ, Curve> startPointAndCurveOfNextDetailCurve = GetIntersectionPoint(rectangleCurves, circleCurves[count + 1].GeometryCurve);

                IntersectionResultArray resultArray;
                List<CurveLoop> partPattern = new List<CurveLoop>();
                CurveLoop part = new CurveLoop();
                SetComparisonResult result = startPointAndCurveOfCurrentDetailCurve.Item2.Intersect(startPointAndCurveOfNextDetailCurve.Item2, out resultArray);
                // Both rays end on the same side, so the loop is a triangle from the center
                // through the two hit points.
                if (result == SetComparisonResult.Equal)
                {
                    var startIntersectionLine = Line.CreateBound(centerPoint, startPointAndCurveOfCurrentDetailCurve.Item1);
                    var startToEndLine = Line.CreateBound(startPointAndCurveOfCurrentDetailCurve.Item1, startPointAndCurveOfNextDetailCurve.Item1);
                    var endIntersectionLine = Line.CreateBound(startPointAndCurveOfNextDetailCurve.Item1, centerPoint);

                    part.Append(startIntersectionLine);
                    part.Append(startToEndLine);
                    part.Append(endIntersectionLine);
                }
                // The rays hit opposite sides, so the wedge, which turns clockwise from its first
                // ray, goes round the end of the first side on that turn and the corner beside it.
                else if (result == SetComparisonResult.Disjoint)
                {
                    Curve firstSide = startPointAndCurveOfCurrentDetailCurve.Item2;
                    XYZ firstCorner = firstSide.GetEndPoint(0);
                    // Take the center at the origin and a first ray hitting the top side y = 1 at
                    // (0, 1), with that side running from (-2, 1) to (2, 1). The cross product
                    // with (-2, 1) has Z = 2 > 0, so that end lies counterclockwise and (2, 1) is
                    // taken. Projecting (2, 1) onto the bottom side y = -1 gives (2, -1).
                    if ((startPointAndCurveOfCurrentDetailCurve.Item1 - centerPoint).CrossProduct(firstCorner - centerPoint).Z > 0)
                    {
                        firstCorner = firstSide.GetEndPoint(1);
                    }
                    XYZ secondCorner = startPointAndCurveOfNextDetailCurve.Item2.Project(firstCorner).XYZPoint;

                    part.Append(Line.CreateBound(centerPoint, startPointAndCurveOfCurrentDetailCurve.Item1));
                    part.Append(Line.CreateBound(startPointAndCurveOfCurrentDetailCurve.Item1, firstCorner));
                    part.Append(Line.CreateBound(firstCorner, secondCorner));
                    part.Append(Line.CreateBound(secondCorner, startPointAndCurveOfNextDetailCurve.Item1));
                    part.Append(Line.CreateBound(startPointAndCurveOfNextDetailCurve.Item1, centerPoint));
                }
                else if (result != SetComparisonResult.Subset)
                {
                    // In the remaining case the sides are adjacent. The last point in resultArray,
                    // the corner where they meet, joins the two hits in a four-sided loop.
                    XYZ middle = null;
                    foreach (IntersectionResult intersectionPoint in resultArray)
                    {
                        middle = intersectionPoint.XYZPoint;
                    }

                    var firstLine = Line.CreateBound(centerPoint, startPointAndCurveOfCurrentDetailCurve.Item1);
                    var secondLine = Line.CreateBound(startPointAndCurveOfCurrentDetailCurve.Item1, middle);
                    var thirdLine = Line.CreateBound(middle, startPointAndCurveOfNextDetailCurve.Item1);
                    var fourthLine = Line.CreateBound(startPointAndCurveOfNextDetailCurve.Item1, centerPoint);

                    part.Append(firstLine);
                    part.Append(secondLine);
                    part.Append(thirdLine);
                    part.Append(fourthLine);
                }

                // Each wedge becomes one region whose boundary list holds only this loop.
                partPattern.Add(part);
                // The beam is picked by loop index into the beams in the Order used for the rays.
                XYZ tagPosition = beams[count].GetTagPosition(centerPoint);
                filled.CreateRegion(beams[count], tagPosition, elementId, partPattern);
            }

            return filled;
        }
    }
}
