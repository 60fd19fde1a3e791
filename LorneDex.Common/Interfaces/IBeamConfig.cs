/*
 * Describes one beam: an arc given by start angle, central angle and radius, two rectangle
 * corners, a number position, integer parameters and a WPF color. GetClone returns another
 * IBeamConfig built from this one.
 */
using System.Windows.Media;

namespace LorneDex.Common.Interfaces
{
    public interface IBeamConfig
    {
        int Reference { get; set; }
        int Index { get; set; }
        int Order { get; set; }
        double StartAngle { get; set; }
        double CentralAngle { get; set; }
        double Radius { get; set; }
        double RectX1 { get; set; }
        double RectY1 { get; set; }
        double RectX2 { get; set; }
        double RectY2 { get; set; }
        double NumX { get; set; }
        double NumY { get; set; }
        int Para { get; set; }
        int Pare { get; set; }
        int Parb { get; set; }
        int Use { get; set; }
        Color Color { get; set; }

        IBeamConfig GetClone();
    }
}
