/*
 * Converts profile data held in metres into WPF shapes on a Canvas: the terrain and grade
 * polylines, slope labels, labelled vertical marker lines and square grips. Every method maps a
 * point the same way. It subtracts xStart or yStart, multiplies by 1000 to get millimetres,
 * divides by the drawing scale and converts millimetres to logical pixels. It then adds the left
 * margin, or subtracts from the bottom baseline for Y, since canvas Y grows downward. The class
 * keeps no state. Shapes go straight onto the canvas, and some are also returned or appended to
 * caller-owned lists so the caller can remove them later. Labels whose size matters are placed in
 * Loaded handlers, once layout has measured them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows;
using Shapes = System.Windows.Shapes;
using System.Windows.Documents;

namespace NiweletaDrogi;

public class CanvasDrawer
{
    /// <summary>
    /// Plots only the x and y fields; yd is ignored. Returns null and adds nothing when the canvas
    /// or list is null or holds fewer than two points.
    /// </summary>
    public static Shapes.Polyline? DrawPolylineOnCanvas(Canvas? canvas, List<(double x, double y, double yd)>? points, double xStart, double yStart, int pixHeight, double pixMarginOffsetLeft, double pixMarginOffsetBottom, double ScaleX, double ScaleY, Brush brush1)
    {
        if (canvas != null && points != null && points.Count >= 2)
        {
            var polyline = new Shapes.Polyline
            {
                Stroke = brush1,
                StrokeThickness = 2,
                Fill = Brushes.Transparent
            };

            foreach (var point in points)
            {
                var x = point.x;
                var y = point.y;
                // Example: x - xStart = 50 m at ScaleX 1000 gives 50000 mm / 1000 = 50 mm on
                // screen, about 189 px, plus a 100 px left margin = about 289 px.
                var pixel_x = DpiHelper.MillimetersToPixels((x - xStart) * 1000 / ScaleX) + pixMarginOffsetLeft;
                // Elevation is subtracted from the baseline (pixHeight minus the bottom margin),
                // so y == yStart lands exactly on the X axis and higher values move up the screen.
                var pixel_y = pixHeight - pixMarginOffsetBottom - DpiHelper.MillimetersToPixels((y - yStart) * 1000 / ScaleY);

                polyline.Points.Add(new Point(pixel_x, pixel_y));
            }

            // The returned polyline is the caller's handle for removing this one shape without
            // clearing the canvas.
            canvas.Children.Add(polyline);
            return polyline;
        }
        return null;
    }

    /// <summary>
    /// Same mapping and null or short-list rule as the overload above, for two-field point lists
    /// such as the terrain.
    /// </summary>
    public static Shapes.Polyline? DrawPolylineOnCanvas(Canvas? canvas, List<(double x, double y)>? points, double xStart, double yStart, int pixHeight, double pixMarginOffsetLeft, double pixMarginOffsetBottom, double ScaleX, double ScaleY, Brush brush1)
    {
        if (canvas != null && points != null && points.Count >= 2)
        {
            var polyline = new Shapes.Polyline
            {
                Stroke = brush1,
                StrokeThickness = 2,
                Fill = Brushes.Transparent
            };

            foreach (var point in points)
            {
                var x = point.x;
                var y = point.y;
                var pixel_x = DpiHelper.MillimetersToPixels((x - xStart) * 1000 / ScaleX) + pixMarginOffsetLeft;
                var pixel_y = pixHeight - pixMarginOffsetBottom - DpiHelper.MillimetersToPixels((y - yStart) * 1000 / ScaleY);

                polyline.Points.Add(new Point(pixel_x, pixel_y));

            }

            canvas.Children.Add(polyline);
            return polyline;
        }
        return null;
    }

    /// <summary>
    /// Adds one slope label per segment, centred at the segment's midpoint and lifted above it.
    /// Each label is also appended to textBlocks so the caller can remove them. Throws
    /// ArgumentException when canvas or points is null or there are fewer than two points.
    /// </summary>
    public static void DrawLongitudinalDrops(Canvas? canvas, List<(double x, double y, double yd)> points, double xStart, double yStart, int pixHeight, double pixMarginOffsetLeft, double pixMarginOffsetBottom, double ScaleX, double ScaleY, Brush? textBrush, List<TextBlock> textBlocks, double fontSize = 12, double offsetAbove = 3)
    {
        if (canvas == null || points == null || points.Count < 2)
        {
            throw new ArgumentException("Canvas or points list is invalid");
        }

        // Przelicz punkty na współrzędne ekranowe
        List<System.Windows.Point> screenPoints = new();
        foreach (var pt in points)
        {
            // Uses the same pixel mapping as the polylines, so labels sit on the drawn segments.
            double x = DpiHelper.MillimetersToPixels((pt.x - xStart) * 1000 / ScaleX) + pixMarginOffsetLeft;
            double y = pixHeight - pixMarginOffsetBottom - DpiHelper.MillimetersToPixels((pt.y - yStart) * 1000 / ScaleY);
            screenPoints.Add(new System.Windows.Point(x, y));
        }

        for (int i = 0; i < screenPoints.Count - 1; i++)
        {
            var p1 = screenPoints[i];
            var p2 = screenPoints[i + 1];
            // The slope is taken from the metre values, not the pixels, so it does not change with
            // zoom or with different X and Y scales.
            var ptReal1 = points[i];
            var ptReal2 = points[i + 1];

            double dx = ptReal2.x - ptReal1.x;
            double dy = ptReal2.y - ptReal1.y;

            // Unikaj dzielenia przez zero
            if (Math.Abs(dx) < 0.0001) continue;

            // Example: from (100, 250.00) to (150, 249.50), dy = -0.5 and dx = 50, giving 1.00 %.
            // Falling segments read positive and rising ones negative.
            double spadek = (-dy / dx) * 100.0;
            string spadekText = $"{spadek:F2} %";

            // Współrzędne środka odcinka
            var midX = (p1.X + p2.X) / 2.0;
            var midY = (p1.Y + p2.Y) / 2.0;

            // Kąt odcinka (w radianach) i w stopniach
            double angleRad = Math.Atan2(p2.Y - p1.Y, p2.X - p1.X); // p2-p1
            // The angle comes from screen coordinates, so the text follows the segment as drawn,
            // including the vertical exaggeration when ScaleY differs from ScaleX.
            double angleDeg = angleRad * 180.0 / Math.PI;

            // Wektor prostopadły do odcinka (jednostkowy)
            double perpX = -(p2.Y - p1.Y);
            double perpY = (p2.X - p1.X);
            // This is the pixel length of the segment. It is nonzero whenever the two screen
            // points differ.
            double length = Math.Sqrt(perpX * perpX + perpY * perpY);
            perpX /= length;
            perpY /= length;

            // Dodaj offset, np. 3 px
            double offsetX = perpX * offsetAbove;
            double offsetY = perpY * offsetAbove;

            // Dostosuj kierunek offsetu, aby zawsze był "nad" odcinkiem
            if (p2.Y >= p1.Y)
            {
                // spadek (odcinek maleje w Y)
                // wektor powinien być na górze → X dodatni, Y ujemny
                offsetX = Math.Abs(offsetX);
                // Both branches force the Y offset negative, so the label always moves up the
                // screen. X shifts right when the segment falls on screen (Y increasing) and left
                // when it rises, which keeps the shift along the upward perpendicular.
                offsetY = -Math.Abs(offsetY);
            }
            else
            {
                // wzrost (odcinek rośnie w Y)
                // wektor powinien być na górze → X ujemny, Y ujemny
                offsetX = -Math.Abs(offsetX);
                offsetY = -Math.Abs(offsetY);
            }

            var text = new TextBlock
            {
                Text = spadekText,
                FontSize = fontSize,
                Foreground = textBrush,
                Padding = new Thickness(0),
            };

            // The label is added before its size is known; the Loaded handler below positions it
            // once layout has measured it.
            canvas.Children.Add(text);
            textBlocks.Add(text);

            // ActualWidth and ActualHeight are zero until layout runs, so centring waits for
            // Loaded. Rotating about the centre (0.5, 0.5) keeps the label centred on midX +
            // offsetX, midY + offsetY.
            text.Loaded += (s, e) =>
            {
                text.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                text.RenderTransform = new RotateTransform(angleDeg);
                Canvas.SetLeft(text, midX + offsetX - text.ActualWidth / 2);
                Canvas.SetTop(text, midY + offsetY - text.ActualHeight / 2);
            };
        }
    }

    /// <summary>
    /// For each (x, text) entry it draws a vertical line at station x, from the X axis up to the
    /// yEnd level, plus a label rotated -90 degrees at the top. Returns silently when the canvas or
    /// list is null or the list is empty.
    /// </summary>
    public static void DrawAdditionalVerticalLines(
    Canvas canvas,
    List<(double x, string tekst)>? dodatkowe,
    double xStart,
    double yStart,
    double yEnd,
    int pixHeight,
    double pixMarginOffsetLeft,
    double pixMarginOffsetBottom,
    double ScaleX,
    double ScaleY,
    Brush? textBrush,
    Brush? lineBrush,
    double fontSize = 12,
    double offset = 3
)
    {
        if (canvas == null || dodatkowe == null || dodatkowe.Count <= 0)
            return;

        foreach (var punkt in dodatkowe)
        {
            double x = punkt.x;
            string? tekst = punkt.tekst;

            // Konwersja współrzędnych
            double pixelX = DpiHelper.MillimetersToPixels((x - xStart) * 1000 / ScaleX) + pixMarginOffsetLeft;
            // yStart - yStart is 0, so pixelYStart is always the X-axis baseline; pixelYEnd is the
            // height of yEnd.
            double pixelYStart = pixHeight - pixMarginOffsetBottom - DpiHelper.MillimetersToPixels((yStart - yStart) * 1000 / ScaleY);
            double pixelYEnd = pixHeight - pixMarginOffsetBottom - DpiHelper.MillimetersToPixels((yEnd - yStart) * 1000 / ScaleY);

            // Tworzenie opisu pionowego
            var text = new TextBlock
            {
                Text = tekst,
                FontSize = fontSize,
                Foreground = textBrush,
                Padding = new Thickness(0),
                TextAlignment = TextAlignment.Left,
            };

            canvas.Children.Add(text);

            // The line is built here because its top end depends on the label's measured width.
            // The line is neither returned nor recorded in a list, so only a full canvas clear
            // removes it.
            text.Loaded += (s, e) =>
            {
                var height = text.ActualWidth; // po O90 tekst przesunięty osi Y
                var adjustedY = pixelYEnd - height;

                // 1. Rysowanie pionowej linii bezpośrednio na Canvas, aby nie została obrócona przez tekst
                var verticalLine = new Line
                {
                    X1 = pixelX,
                    Y1 = pixelYStart,
                    X2 = pixelX,
                    Y2 = adjustedY,
                    Stroke = lineBrush,
                    StrokeThickness = 1,
                };
                canvas.Children.Add(verticalLine);

                // 2. Ustawianie transformacji tekstu (sam tekst obracany o -90 stopni)
                text.RenderTransformOrigin = new Point(0, 1); // dół lewy
                text.RenderTransform = new RotateTransform(-90);

                // 3. Ustawianie pozycji tekstu (ale nie po =90 stopniach!)
                // transformacja nie zmienia pozycji przy np. 90 stopniach — obrócony tekst będzie dalej dotyczył polozenia pierwotnego
                double effectiveWidth = offset;

                // The label's left edge sits offset px left of the line; MainWindow passes
                // TextHight / 5.
                Canvas.SetLeft(text, pixelX - effectiveWidth);
                Canvas.SetTop(text, pixelYEnd);
            };
        }
    }

    /// <summary>
    /// Places a BRec-px square grip centred on each point and appends each one to lstGrayRectangle
    /// in the same order as points. Index i in that list therefore belongs to points[i], which
    /// MainWindow's hit-testing and dragging rely on. Adds nothing when the canvas or list is null
    /// or there are fewer than two points.
    /// </summary>
    public static void DrawRectangleOnCanvas(Canvas? canvas, List<(double x, double y, double yd)> points, double xStart, double yStart, int pixHeight, double pixMarginOffsetLeft, double pixMarginOffsetBottom, double pixMarginOffset, double ScaleX, double ScaleY, Brush brush1, int BRec, List<Shapes.Rectangle> lstGrayRectangle)
    {
        if (canvas != null && points != null && points.Count >= 2)
        {
            var polyline = new PointCollection();
            foreach (var point in points)
            {
                var x = point.x;
                var y = point.y;
                polyline.Add(new Point(point.x, point.y));
                var rectangle = new Shapes.Rectangle
                {
                    Stroke = Brushes.DarkViolet,
                    StrokeThickness = 2,
                    Height = BRec,
                    Width = BRec,
                };

                var pixel_x = DpiHelper.MillimetersToPixels((x - xStart) * 1000 / ScaleX) + pixMarginOffsetLeft;
                var pixel_y = pixHeight - pixMarginOffsetBottom - DpiHelper.MillimetersToPixels((y - yStart) * 1000 / ScaleY);
                // BRec / 2 is integer division: 10 gives 5, and an odd 11 also gives 5, leaving
                // the square half a pixel off centre.
                Canvas.SetLeft(rectangle, pixel_x - BRec / 2); // Ustaw współrzędne X
                Canvas.SetTop(rectangle, pixel_y - BRec / 2);  // Ustaw współrzędne Y
                canvas.Children.Add(rectangle);
                lstGrayRectangle.Add(rectangle);
            }
        }
    }

    /// <summary>
    /// Draws a red 2 px line from the canvas origin (0, 0) to the given pixel point, with no metre
    /// conversion.
    /// </summary>
    public static void DrawLineOnCanvas(Canvas canvas, double x, double y)
    {
        var line1 = new Shapes.Line
        {
            Stroke = Brushes.Red,
            StrokeThickness = 2,
            X1 = 0,
            Y1 = 0,
            X2 = x,
            Y2 = y,
        };
        canvas.Children.Add(line1);
    }
}
