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
            Document doc = uiDoc.Document;
            FamilySymbol symbol = FamilyLoader.LoadFamilySymbol(doc, "Full 20x20", FamilyLoader.DeviceFamilyName, null);
            return InTransaction(doc, () =>
            {
                FamilyInstance device = doc.Create.NewFamilyInstance(center, symbol, uiDoc.ActiveView);
                var regionIds = new List<ElementId>();
                for (int number = 1; number <= 4; number++)
                {
                    Transform rotation = Transform.CreateRotationAtPoint(XYZ.BasisZ, (number - 1) * Math.PI / 2, center);
                    XYZ[] points = { center, center + new XYZ(halfSide, 0, 0), center + new XYZ(halfSide, halfSide, 0), center + new XYZ(0, halfSide, 0) };
                    var loop = new CurveLoop();
                    for (int i = 0; i < points.Length; i++)
                    {
                        loop.Append(Line.CreateBound(rotation.OfPoint(points[i]), rotation.OfPoint(points[(i + 1) % points.Length])));
                    }
                    regionIds.Add(AddRegion(uiDoc, $"LorneDex_{number} {device.Id.IntegerValue}", number, loop).Id);
                }
                doc.Create.NewGroup(regionIds);
                return device;
            });
        }

        public static FilledRegion AddRegion(UIDocument uiDoc, string typeName, int number, CurveLoop loop)
        {
            FilledRegionType regionType = FilledRegionHandler.GetRegionType(uiDoc.Document, typeName, new Color(0, 191, 255));
            FilledRegion region = FilledRegion.Create(uiDoc.Document, regionType.Id, uiDoc.ActiveView.Id, new List<CurveLoop> { loop });
            region.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).Set(number.ToString());
            return region;
        }
    }
}
