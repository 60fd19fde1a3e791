/*
 * Parses a cell's string form as int or double; null throws, and text that isn't a number throws
 * FormatException.
 */
using System;

namespace LorneDex.Windows.Factory
{
    public static class ObjectExtensions
    {
        public static int ToInt(this Object obj)
        {
            return int.Parse(obj.ToString());
        }

        public static double ToDouble(this Object obj)
        {
            return double.Parse(obj.ToString());
        }
    }
}
