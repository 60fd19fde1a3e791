using LorneDex.Common.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace LorneDex.Windows.UI
{
	/// <summary>
	/// Meter gives the metre label. Any other value, including null, gives the feet label.
	/// </summary>
	public class UnitStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is UnitTypes.Meter)
			{
				return "Height (m)";
			}
			return "Height (ft)";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The conversion is one-way.
			return Binding.DoNothing;
		}
	}
}
