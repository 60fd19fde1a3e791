using Autodesk.Revit.DB;
using LorneDex.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorneDex.Tools.ExternalCommands
{
    /// <summary>
    /// The centre beam's outline as detail curves: the inner edge that the rays of the half
    /// pattern meet.
    /// </summary>
    public class PatternProfile
    {
        public IBeamConfig BeamConfig { get; private set; }

        public List<DetailCurve> Curves { get; } = new List<DetailCurve>();

        public FilledRegionHandler RegionHandler { get; set; }

        /// <summary>
        /// The beam's sector about the centre, from StartAngle through CentralAngle at its Radius,
        /// closed by the chord between the arc's ends.
        /// </summary>
        public static PatternProfile CreateProfile(Document doc, View view, XYZ center, IBeamConfig centreBeam)
        {
            double startAngle = centreBeam.StartAngle * Math.PI / 180.0;
            double endAngle = (centreBeam.StartAngle + centreBeam.CentralAngle) * Math.PI / 180.0;
            Arc arc = Arc.Create(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, center), centreBeam.Radius, startAngle, endAngle);

            PatternProfile profile = new PatternProfile { BeamConfig = centreBeam };
            profile.Curves.Add(doc.Create.NewDetailCurve(view, arc));
            profile.Curves.Add(doc.Create.NewDetailCurve(view, Line.CreateBound(arc.GetEndPoint(1), arc.GetEndPoint(0))));
            return profile;
        }

        public List<CurveLoop> GetLoop()
        {
            CurveLoop loop = new CurveLoop();
            foreach (DetailCurve curve in Curves)
            {
                loop.Append(curve.GeometryCurve);
            }
            return new List<CurveLoop> { loop };
        }

        public void ClearCurves(Document doc)
        {
            doc.Delete(Curves.Select(c => c.Id).ToList());
        }
    }
}
