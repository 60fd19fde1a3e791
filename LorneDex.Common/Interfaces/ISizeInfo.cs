using System.Collections.Generic;

namespace LorneDex.Common.Interfaces
{
    /// <summary>
    /// One size of a pattern with its coverage area, center and beam list.
    /// </summary>
    public interface ISizeInfo
    {
        int Reference { get; set; }
        int Index { get; set; }
        string Name { get; set; }
        int SizeReference { get; set; }
        /// <summary>
        /// BeamCount is a separate value from Beams and is not tied to Beams.Count here.
        /// </summary>
        int BeamCount { get; set; }
        int RefHeight { get; set; }
        double CoverageX { get; set; }
        double CoverageY { get; set; }
        double CenterX { get; set; }
        double CenterY { get; set; }
        int Version { get; set; }
        List<IBeamConfig> Beams { get; set; }

        /// <summary>
        /// Returns a copy so edits to one size stay separate from the pattern's stored size.
        /// </summary>
        ISizeInfo GetClone();
    }
}
