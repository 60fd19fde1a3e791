/*
 * Holds plain settable data for one beam, exposed through IBeamConfig: integer identifiers and
 * flags, angles, a radius, rectangle corners, counts and a WPF colour.
 */
using System;
using System.Windows.Media;

namespace LorneDex.Windows.Models
{
    public class BeamConfig : Common.Interfaces.IBeamConfig
    {
        public int Reference { get; set; }

        public int Index { get; set; }

        public int Order { get; set; }

        public double StartAngle { get; set; }

        public double CentralAngle { get; set; }

        public double Radius { get; set; }

        public double RectX1 { get; set; }

        public double RectY1 { get; set; }

        public double RectX2 { get; set; }

        public double RectY2 { get; set; }

        public double NumX { get; set; }

        public double NumY { get; set; }

        public int Para { get; set; }

        public int Pare { get; set; }

        public int Parb { get; set; }

        public int Use { get; set; }

        public Color Color { get; set; }

        /// <inheritdoc />
        public Common.Interfaces.IBeamConfig GetClone()
        {
            // MemberwiseClone makes a shallow copy, but every member is an int, a double or a
            // Color struct, so the clone shares no state with the original.
            return MemberwiseClone() as Common.Interfaces.IBeamConfig;
        }
    }
}
