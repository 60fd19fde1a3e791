/*
 * Pins down numeric helpers: pattern scaling on SizeInfo, and Util's tolerance comparisons,
 * perpendicular check and radian-to-degree conversion.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using LorneDex.Common.Interfaces;
using LorneDex.Tools.ExternalCommands;
using LorneDex.Tools.Helpers;
using LorneDex.Windows.Models;
using Xunit;

namespace LorneDex.Tests
{
    public class RuleTests
    {
        [Fact]
        public void PatternScalesBySixthsOfHeightOnACopy()
        {
            var size = new SizeInfo { RefHeight = 9, CoverageX = 1.234, CoverageY = 0, Beams = new List<IBeamConfig>() };

            // With RefHeight 9 and a height of 12, the scaler is exactly 1.5. ScalePattern must
            // return a scaled copy: size keeps CoverageX 1.234, and a zero coverage stays zero.
            ISizeInfo scaled = size.ScalePattern(12);

            Assert.Equal(1.5, size.GetScalerValue(12));
            Assert.Equal(1.234 * 1.5, scaled.CoverageX);
            Assert.Equal(0, scaled.CoverageY);
            Assert.Equal(1.234, size.CoverageX);
        }

        [Fact]
        public void CompareCountsOnlyDifferencesBelowTheToleranceAsEqual()
        {
            // A difference below _eps counts as equal, but exactly _eps already counts as
            // different, so the tolerance is strict.
            Assert.Equal(0, Util.Compare(1.0, 1.0 + Util._eps / 2));
            Assert.Equal(-1, Util.Compare(0, Util._eps));
            Assert.Equal(1, Util.Compare(Util._eps, 0));
            Assert.Equal(0, Util.Compare(new XYZ(1, 2, 3), new XYZ(1, 2, 3 + Util._eps / 2)));
            // Y decides before Z: 2 is less than 2 + _eps, so the result is -1 even though Z is 3
            // against 0.
            Assert.Equal(-1, Util.Compare(new XYZ(1, 2, 3), new XYZ(1, 2 + Util._eps, 0)));
        }

        [Fact]
        public void ParallelLinesOfOneDirectionCompareByTheirOffset()
        {
            Line through = Line.CreateBound(XYZ.Zero, new XYZ(1, 1, 0));
            Line below = Line.CreateBound(new XYZ(1, 0, 0), new XYZ(2, 1, 0));

            // Both lines run in direction (1,1,0); the one through the origin compares as greater
            // than the one shifted to start at (1,0,0).
            Assert.Equal(1, Util.Compare(through, below));
            Assert.Equal(-1, Util.Compare(below, through));
        }

        [Fact]
        public void IsPerpendicularNeedsLengthAndADotBelowTheTolerance()
        {
            // The dot product with X is _eps / 2, which is under the tolerance; the next case
            // gives exactly _eps and fails. A zero-length vector is never perpendicular.
            Assert.True(Util.IsPerpendicular(XYZ.BasisX, new XYZ(Util._eps / 2, 1, 0)));
            Assert.False(Util.IsPerpendicular(XYZ.BasisX, new XYZ(Util._eps, 1, 0)));
            Assert.False(Util.IsPerpendicular(XYZ.Zero, XYZ.BasisY));
        }

        [Fact]
        public void RadiansConvertToDegreesRoundedToTwoDecimals()
        {
            Assert.Equal(90, Util.ConvertRadiansToDegrees(Math.PI / 2));
            // One radian is about 57.2958 degrees, which rounds to 57.30 at two decimals.
            Assert.Equal(57.3, Util.ConvertRadiansToDegrees(1));
        }
    }
}
