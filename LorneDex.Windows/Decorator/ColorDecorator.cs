/*
 * Assigns a fixed display color to a beam configuration from its index: the constructor keeps the
 * beam, and SetColor writes its Color property on that same object, so the caller's BeamConfig
 * changes in place.
 */
using System;
using System.Linq;
using System.Windows.Media;

namespace LorneDex.Windows.Decorator
{
    public class ColorDecorator
    {
        public ColorDecorator(Models.BeamConfig beam)
        {
            _beam = beam;
        }

        /// <summary>
        /// Shared with the caller rather than copied, so changes made through this field are
        /// visible on the caller's beam.
        /// </summary>
        protected Models.BeamConfig _beam;

        public void SetColor()
        {
            // Covers indices 1 through 12 only, one RGB triple per index.
            switch(_beam.Index)
            {
                case 1:
                    _beam.Color = Color.FromRgb(0, 191, 255);
                    break;
                case 2:
                    _beam.Color = Color.FromRgb(0, 128, 0);
                    break;
                case 3:
                    _beam.Color = Color.FromRgb(154, 205, 50);
                    break;
                case 4:
                    _beam.Color = Color.FromRgb(255, 140, 0);
                    break;
                case 5:
                    _beam.Color = Color.FromRgb(30, 144, 255);
                    break;
                case 6:
                    _beam.Color = Color.FromRgb(255, 127, 80);
                    break;
                case 7:
                    _beam.Color = Color.FromRgb(32, 178, 170);
                    break;
                case 8:
                    _beam.Color = Color.FromRgb(0, 128, 0);
                    break;
                case 9:
                    _beam.Color = Color.FromRgb(147, 112, 129);
                    break;
                case 10:
                    _beam.Color = Color.FromRgb(165, 42, 42);
                    break;
                case 11:
                    _beam.Color = Color.FromRgb(220, 20, 60);
                    break;
                case 12:
                    _beam.Color = Color.FromRgb(210, 180, 140);
                    break;
                // Indices outside 1 to 12, including zero and negatives, leave Color at whatever
                // value it already had.
                default:
                    break;
            }

        }
    }
}
