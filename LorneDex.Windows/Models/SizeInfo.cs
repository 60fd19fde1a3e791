/*
 * Holds the settings for one size of a pattern: identifiers, beam count, reference height,
 * coverage, centre, version and its beam list. GetClone gives a copy that can be edited without
 * changing the original, beams included.
 */
using System;
using System.Collections.Generic;
using LorneDex.Common.Interfaces;

namespace LorneDex.Windows.Models
{
    public class SizeInfo : ISizeInfo
    {
        /// <inheritdoc />
        public int Reference { get; set; }

        /// <inheritdoc />
        public int Index { get; set; }

        /// <inheritdoc />
        public string Name { get; set; }

        /// <inheritdoc />
        public int SizeReference { get; set; }

        /// <inheritdoc />
        public int BeamCount { get; set; }

        /// <inheritdoc />
        public int RefHeight { get; set; }

        /// <inheritdoc />
        public double CoverageX { get; set; }

        /// <inheritdoc />
        public double CoverageY { get; set; }

        /// <inheritdoc />
        public double CenterX { get; set; }

        /// <inheritdoc />
        public double CenterY { get; set; }

        /// <inheritdoc />
        public int Version { get; set; }

        /// <inheritdoc />
        public List<IBeamConfig> Beams { get; set; }
        /// <inheritdoc />
        public ISizeInfo GetClone()
        {
            // After this shallow copy, clone.Beams still points at the original list, so the loop
            // below reads the original beams and Beams must not be null.
            var clone = MemberwiseClone() as ISizeInfo;
            var list = new List<IBeamConfig>();
            // Each beam is cloned, so a size with 3 beams gets a new list of 3 new beam copies.
            foreach (var beam in clone.Beams)
            {
                list.Add(beam.GetClone());
            }
            // Swapping in the new list means edits to the clone's beams, or to its list, leave the
            // original untouched.
            clone.Beams = list;
            return clone;
        }
    }
}
