/*
 * Builds, inside committed transactions, what a placed pattern leaves in a document, so tests can
 * run the commands against it. A device instance comes from the loaded family, and each boundary
 * loop becomes a filled region with its own region type and a Mark number; all the regions are
 * then put in one group. The half-side overload only builds four loops and hands them to the loop
 * overload, which does the placing; Loop and AddRegion are the pieces both use.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LorneDex.Tools.ExternalCommands;

namespace LorneDex.Tests
{
    /// <summary>
    /// Draws what a placed pattern leaves in a document: a BMA360 device and its grouped beam
    /// regions, named and numbered as FilledRegionHandler names them.
    /// </summary>
    internal static class Drawing
    {
        /// <summary>
        /// Starts the transaction, runs action and commits. If action throws, Commit is skipped and
        /// the using block disposes the transaction without committing it.
        /// </summary>
        public static T InTransaction<T>(Document doc, Func<T> action)
        {
            using (var transaction = new Transaction(doc, "Drawing"))
            {
                transaction.Start();
                T result = action();
                transaction.Commit();
                return result;
            }
        }

        /// <summary>
        /// Four square regions, one a quadrant, around the device, halfSide out from it.
        /// </summary>
        public static FamilyInstance PlaceDevice(UIDocument uiDoc, XYZ center, double halfSide)
        {
            var loops = new List<CurveLoop>();
            for (int number = 1; number <= 4; number++)
            {
                // Each loop is the square to the +X+Y side of center, turned by 0, 90, 180 and 270
                // degrees. With center (5,5,0) and halfSide 10, loop 1 is (5,5), (15,5), (15,15),
                // (5,15), and loop 2 becomes (5,5), (5,15), (-5,15), (-5,5).
                Transform rotation = Transform.CreateRotationAtPoint(XYZ.BasisZ, (number - 1) * Math.PI / 2, center);
                loops.Add(Loop(rotation.OfPoint(center), rotation.OfPoint(center + new XYZ(halfSide, 0, 0)),
                    rotation.OfPoint(center + new XYZ(halfSide, halfSide, 0)), rotation.OfPoint(center + new XYZ(0, halfSide, 0))));
            }
            return PlaceDevice(uiDoc, center, loops);
        }

        /// <summary>
        /// The device with one region a loop, numbered from 1 and grouped.
        /// </summary>
        public static FamilyInstance PlaceDevice(UIDocument uiDoc, XYZ center, List<CurveLoop> loops)
        {
            Document doc = uiDoc.Document;
            FamilySymbol symbol = FamilyLoader.LoadFamilySymbol(doc, "Full 20x20", FamilyLoader.DeviceFamilyName, null);
            return InTransaction(doc, () =>
            {
                FamilyInstance device = doc.Create.NewFamilyInstance(center, symbol, uiDoc.ActiveView);
                var regionIds = new List<ElementId>();
                for (int number = 1; number <= loops.Count; number++)
                {
                    // The device must exist first, because its integer id goes into each type name
                    // after the number: the region from loops[0] gets type LorneDex_1 <id> and
                    // Mark 1.
                    regionIds.Add(AddRegion(uiDoc, $"LorneDex_{number} {device.Id.IntegerValue}", number, loops[number - 1]).Id);
                }
                // Grouping comes after every region exists; the tests reach the group again
                // through a region's GroupId.
                doc.Create.NewGroup(regionIds);
                return device;
            });
        }

        public static CurveLoop Loop(params XYZ[] points)
        {
            var loop = new CurveLoop();
            for (int i = 0; i < points.Length; i++)
            {
                // The modulo closes the loop: the last line runs from the final point back to the
                // first, so four points give four lines.
                loop.Append(Line.CreateBound(points[i], points[(i + 1) % points.Length]));
            }
            return loop;
        }

        public static FilledRegion AddRegion(UIDocument uiDoc, string typeName, int number, CurveLoop loop)
        {
            // The region type comes from FilledRegionHandler under typeName, with fill colour
            // RGB(0,191,255).
            FilledRegionType regionType = FilledRegionHandler.GetRegionType(uiDoc.Document, typeName, new Color(0, 191, 255));
            FilledRegion region = FilledRegion.Create(uiDoc.Document, regionType.Id, uiDoc.ActiveView.Id, new List<CurveLoop> { loop });
            // The number is stored as text in the Mark parameter; PatternTests finds a beam by
            // that string, for example "3".
            region.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set(number.ToString());
            return region;
        }
    }
}
