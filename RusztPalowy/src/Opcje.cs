/*
 * Collects WPF colors and brushes as fields, some per instance and some static, built from hex
 * strings or the stock Brushes set. A static method builds a tiled diagonal hatch brush over a
 * fill color the caller chooses.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Threading;


using System.Media;

using Color = System.Windows.Media.Color;



namespace RusztPalowy
{
    public class Opcje
    {
        public Color kolorOkno;
        public SolidColorBrush inactiveButtonColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#A9B7C0");
        public SolidColorBrush activeButtonColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#EFD9C1");
        public SolidColorBrush mainBackground = (SolidColorBrush)new BrushConverter().ConvertFrom("#C7D8C6");

        public Opcje()
        {
            kolorOkno = (Color)ColorConverter.ConvertFromString("#7faab5");
        }
        /// <summary>
        /// Returns a new brush on each call. The 20x20 viewbox maps onto a 20x20 absolute viewport,
        /// so each tile repeats one unscaled diagonal every 20 units.
        /// </summary>
        static public VisualBrush DajVisualBrushObc(SolidColorBrush kolor)
        {
            VisualBrush huy = new VisualBrush();
            Canvas canvas = new Canvas();
            Path lineGreen = new Path();
            Path lineBlue = new Path();

            huy.TileMode = TileMode.Tile;
            huy.Viewport = new Rect(0, 0, 20, 20);
            huy.ViewportUnits = BrushMappingMode.Absolute;
            huy.Viewbox = new Rect(0, 0, 20, 20);
            huy.ViewboxUnits = BrushMappingMode.Absolute;

            lineGreen.Stroke = Brushes.Black;
            lineGreen.StrokeThickness = 0.2;
            lineGreen.Data = Geometry.Parse("M 0 20 L 20 0");

            lineBlue.Stroke = kolor;
            // A 30-thick stroke covers the tile: its far corners lie only about 14.1 units from
            // the diagonal, which is less than half of 30, so the tile is filled with the given
            // color.
            lineBlue.StrokeThickness = 30;
            lineBlue.Data = Geometry.Parse("M 0 20 L 20 0");
            // Added first, so the thin black line added after it is drawn on top.
            canvas.Children.Add(lineBlue);
            canvas.Children.Add(lineGreen);

            huy.Visual = canvas;
            return huy;
        }
        /// <summary>
        /// Built by its own converter call, so it is a separate brush object from the instance
        /// field that uses the same hex value.
        /// </summary>
        static public SolidColorBrush kolorAktywnegoTB =
            (SolidColorBrush)new BrushConverter().ConvertFrom("#EFD9C1");

        /// <summary>
        /// Members of Brushes are shared frozen instances, so these fields cannot be changed in
        /// place.
        /// </summary>
        static public SolidColorBrush kolorNieaktywnegoTB = Brushes.DarkGray;
        static public SolidColorBrush kolorWymiarowFund = Brushes.Black;
        static public SolidColorBrush kolorNieaktywnychPali = Brushes.LightSteelBlue;
        static public SolidColorBrush kolorAktywnegoRzedu = (SolidColorBrush)new BrushConverter().ConvertFrom("#C7D8C6");
        static public SolidColorBrush kolorAktywnegoPala = (SolidColorBrush)new BrushConverter().ConvertFrom("#EFD9C1");
        static public SolidColorBrush kolorFundEdycja = Brushes.LightSteelBlue;
        static public SolidColorBrush kolorFund2 = Brushes.LightGray;
    }

}
