using Autodesk.Revit.DB;
using LorneDex.Common.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace LorneDex.Tools.ExternalCommands
{
    /// <summary>
    /// The coverage rectangle, CoverageX by CoverageY, as detail curves that the rays are cut
    /// against.
    /// </summary>
    public class RectangleProfile
    {
        public List<DetailCurve> Curves { get; } = new List<DetailCurve>();

        /// <summary>
        /// The rectangle centred on the device.
        /// </summary>
        public static RectangleProfile CreateProfileForFullPattern(Document doc, View view, XYZ center, ISizeInfo size)
        {
            XYZ half = new XYZ(size.CoverageX / 2, size.CoverageY / 2, 0);
            return Create(doc, view, center - half, center + half);
        }

        /// <summary>
        /// The rectangle standing on the offset line, centred across it.
        /// </summary>
        public static RectangleProfile CreateProfileForHalfPattern(Document doc, View view, XYZ offsetPoint, ISizeInfo size)
        {
            return Create(doc, view, offsetPoint - new XYZ(size.CoverageX / 2, 0, 0), offsetPoint + new XYZ(size.CoverageX / 2, size.CoverageY, 0));
        }

        public void ClearCurves(Document doc)
        {
            doc.Delete(Curves.Select(c => c.Id).ToList());
        }

        private static RectangleProfile Create(Document doc, View view, XYZ min, XYZ max)
        {
            RectangleProfile profile = new RectangleProfile();
            XYZ[] corners = { min, new XYZ(max.X, min.Y, min.Z), max, new XYZ(min.X, max.Y, min.Z) };
            for (int i = 0; i < corners.Length; i++)
            {
                profile.Curves.Add(doc.Create.NewDetailCurve(view, Line.CreateBound(corners[i], corners[(i + 1) % corners.Length])));
            }
            return profile;
        }
    }
}
