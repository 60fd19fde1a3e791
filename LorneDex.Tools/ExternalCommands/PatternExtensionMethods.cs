/*
 * Helpers that turn a beam configuration into Revit values, namely color, ray end points and tag
 * positions around a center, and rescale a size by ceiling height.
 */
using Autodesk.Revit.DB;
using LorneDex.Common.Interfaces;
using System;

namespace LorneDex.Tools.ExternalCommands
{
    public static class PatternExtensionMethods
    {
        public static Color GetColor(this IBeamConfig beam)
        {
            return new Color(beam.Color.R, beam.Color.G, beam.Color.B);
        }

        /// <summary>
        /// With adjustAngle the beam's end angle is used, otherwise its start angle; for start 60
        /// and central 30 that gives 90 degrees and the point (cx, cy+r, 0).
        /// </summary>
        public static XYZ GetPointOnCircle(this IBeamConfig beam, XYZ center, double radius, bool adjustAngle)
        {
            double angle = beam.StartAngle;
            if (adjustAngle)
            {
                angle += beam.CentralAngle;
            }
            double theta = angle * Math.PI / 180.0;
            var u = center.X + (radius * Math.Cos(theta));
            var v = center.Y + (radius * Math.Sin(theta));
            return new XYZ(u, v, 0);
        }

        public static XYZ GetTagPosition(this IBeamConfig beam, XYZ centerPoint)
        {
            // NumX and NumY are offsets from the center, so they scale along with the pattern.
            return centerPoint.Add(new XYZ(beam.NumX, beam.NumY, 0));
        }

        /// <summary>
        /// Scales the pattern based on the height of the ceiling
        /// </summary>
        public static ISizeInfo ScalePattern(this ISizeInfo sizeInfo, double refHeight)
        {
            // All scaled values are written to the clone returned by GetClone.
            ISizeInfo newSizeInfo = sizeInfo.GetClone();
            //Height is the height of ceiling when the pattern was created
            double scaler = sizeInfo.GetScalerValue(refHeight);
            // A scaler of exactly 1 returns the clone unchanged.
            if (scaler != 1.0)
            {
                newSizeInfo.CoverageX = newSizeInfo.CoverageX.ScaleValue(scaler);
                newSizeInfo.CoverageY = newSizeInfo.CoverageY.ScaleValue(scaler);
                // Angles are not scaled because a uniform scale about the center keeps them.
                foreach (IBeamConfig beam in newSizeInfo.Beams)
                {
                    beam.RectX1 = beam.RectX1.ScaleValue(scaler);
                    beam.RectX2 = beam.RectX2.ScaleValue(scaler);
                    beam.RectY1 = beam.RectY1.ScaleValue(scaler);
                    beam.RectY2 = beam.RectY2.ScaleValue(scaler);
                    beam.Radius = beam.Radius.ScaleValue(scaler);
                    beam.NumX = beam.NumX.ScaleValue(scaler);
                    beam.NumY = beam.NumY.ScaleValue(scaler);
                }
            }
            return newSizeInfo;
        }

        public static double GetScalerValue(this ISizeInfo sizeInfo, double refHeight)
        {
            // Six height units add one whole step, e.g. RefHeight 9 and refHeight 12 give
            // (12-9+6)/6 = 1.5.
            return (refHeight - sizeInfo.RefHeight + 6.0) / 6.0;
        }

        public static double ScaleValue(this double value, double scaler)
        {
            // Zero stays zero, and every other result is left unrounded, so 1.234×1.5 = 1.851 and
            // pieces that share a corner or a chord end still meet.
            if (value == 0)
            {
                return value;
            }
            return value * scaler;
        }
    }
}
