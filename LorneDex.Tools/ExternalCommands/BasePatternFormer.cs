/*
 * Base for pattern formers. It holds the active document and a beam-tagging flag, which callers
 * set before forming, plus two geometry helpers: one finds where a curve crosses a set of detail
 * curves, and the other deletes detail curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LorneDex.Tools.Helpers;

namespace LorneDex.Tools.ExternalCommands
{
    public abstract class BasePatternFormer
    {
        #region Public Properties

        public UIDocument ActiveUIDocument { get; set; }
        public bool TagBeams { get; set; }
        #endregion



        #region Internal Members

        /// <summary>
        /// Tests the curve against every rectangle edge. Each intersection overwrites the previous
        /// one, so the last point found in list order is returned together with its edge. With no
        /// crossing, both tuple items stay null.
        /// </summary>
        protected Tuple<XYZ, Curve> GetIntersectionPoint(List<DetailCurve> rectangleCurves, Curve curve)
        {
            XYZ resultXYZ = null;
            Curve passingCurve = null;

            foreach (DetailCurve detailCurve in rectangleCurves)
            {
                var crv = detailCurve.GeometryCurve;
                SetComparisonResult result = crv.Intersect(curve, out IntersectionResultArray resultArray);
                if (result != SetComparisonResult.Disjoint)
                {
                    if (resultArray != null)
                    {
                        foreach (var item in resultArray)
                        {
                            resultXYZ = ((IntersectionResult)item).XYZPoint;
                            passingCurve = detailCurve.GeometryCurve;
                        }
                    }
                }
            }
            return new Tuple<XYZ, Curve>(resultXYZ, passingCurve);
        }

        protected void ClearCurves(Document doc, List<DetailCurve> circleCurves)
        {
            List<ElementId> curveIds = new List<ElementId>();

            foreach (var item in circleCurves)
            {
                curveIds.Add(item.Id);
            }

            // Deletes all the ids in one call, so the caller must already have a transaction open.
            doc.Delete(curveIds);
        }
        #endregion
    }
}
