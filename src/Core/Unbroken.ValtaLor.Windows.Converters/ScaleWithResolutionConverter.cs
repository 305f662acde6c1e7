using System;
using System.Globalization;

namespace Unbroken.ValtaLor.Windows.Converters
{
    /// <summary>Scales a size designed for the source resolution to the screen, by the smaller of the two ratios.</summary>
    public class ScaleWithResolutionConverter
    {
        public double SourceResolutionWidth { get; set; }

        public double SourceResolutionHeight { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var scale = Math.Min(WpfTools.ScreenWidth / SourceResolutionWidth, WpfTools.ScreenHeight / SourceResolutionHeight);
            return System.Convert.ToDouble(value, culture) * scale;
        }
    }
}
