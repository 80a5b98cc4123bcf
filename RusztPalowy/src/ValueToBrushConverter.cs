/*
 * Colours a double on a green-yellow-red scale inside a range given as the binding parameter
 * "min|max", parsed with the invariant culture. Values outside the range get a transparent brush.
 * A malformed parameter, or a max not above min, throws ArgumentException, and a value that is not
 * a boxed double fails its cast first.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace RusztPalowy
{
    [ValueConversion(typeof(double), typeof(Brush))]
    class ValueToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double inpValue = (double)value;
            double rangeMin = 0, rangeMax = 100;
            // przy poprawnym działaniu programu ten błąd nie powinien w ogóle wystąpić
            try
            {
                string[] range = (parameter as string).Split('|');
                rangeMin = double.Parse(range[0],CultureInfo.InvariantCulture);
                rangeMax = double.Parse(range[1],CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw new ArgumentException("Parameter not valid. Enter in format: 'MinDouble|MaxDouble'");
            }

            if (rangeMax <= rangeMin)
                throw new ArgumentException("Parameter not valid. MaxDouble has to be greater then MinDouble.");

            if (inpValue >= rangeMin && inpValue <= rangeMax)
            {
                // The value is shifted so the midpoint becomes 0. Below the midpoint, red grows
                // from 0 while green stays at 255; above it, green falls while red stays at 255.
                // With "0|100", 0 gives green, 50 gives yellow and 100 gives red, and 25 gives red
                // 25 x 5.1 truncated to 127.
                var halfOfRange = (rangeMax - rangeMin) / 2;

                inpValue -= rangeMax - halfOfRange;

                var colorRatio = 255 / halfOfRange;

                var red = inpValue < 0 ? (halfOfRange + inpValue) * colorRatio : 255;
                var green = inpValue > 0 ? (halfOfRange - inpValue) * colorRatio : 255;

                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)red, (byte)green, 0));
            }
            else
                return System.Windows.Media.Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion works one way only.
            throw new NotSupportedException();
        }
    }
}
