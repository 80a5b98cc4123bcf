/*
 * Turns an ElementyDoNarysowania description into WPF shapes and labels on a Canvas.
 * DodajObiektyNaCanvas goes through the description's lists in a fixed order: polygons, lines,
 * circles, arcs, then four kinds of label. Each element it creates is added to the canvas and also
 * registered in the caller's CDMKolekcjaObiektowNarysowanych as a CDMObiekt tagged with a kind
 * string ("Polygon", "Line", "Circle", "Luk", "Label"). Arcs are built by DrawArc, which also
 * places the path on the canvas. Editable labels get a click handler only if TBNaCanvasHandler has
 * been assigned before drawing.
 */
using LC_CDM;
using LC_Szkicowniki;
using RusztPalowy.MainWindowPages;
using RusztPalowy.Podpora;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using static LC_Szkicowniki.ElementyDoNarysowania;

namespace RusztPalowy
{
    /// <summary>
    /// Draws prepared drawing data onto a canvas; KreslarzWspolny derives from it and supplies the
    /// handler and the data source.
    /// </summary>
    public class Kreslarz2D
    {
        /// <summary>
        /// These two fields are overwritten on every loop pass, so after drawing they point only at
        /// the last polygon and the last line created.
        /// </summary>
        private Polygon Poligon;
        private Line Linia;

        /// <summary>
        /// Assigned by the caller before DodajObiektyNaCanvas runs; when null, labels marked for
        /// editing are drawn but react to no clicks.
        /// </summary>
        internal TBEventHandlers TBNaCanvasHandler;

        /// <summary>
        /// myWindow is not read here; every element drawn is both a canvas child and an entry in
        /// kolekcjaObjNaCanvas, in list order.
        /// </summary>
        public void DodajObiektyNaCanvas(CDMKolekcjaObiektowNarysowanych kolekcjaObjNaCanvas, ElementyDoNarysowania ElemDoNar, Canvas myCanvas, Window myWindow)
        {
            // A null description draws nothing and leaves the canvas and collection unchanged.
            if (ElemDoNar != null)
            {
                //Poly
                foreach (danePoligon dpolig in ElemDoNar.listaPoligonow)
                {
                    // The Points collection from the data object is assigned directly rather than
                    // copied.
                    Poligon = new Polygon();
                    Poligon.Points = dpolig.PC;
                    // Polygons flagged as diagrams get a VisualBrush that Opcje builds from the
                    // fill colour; all others use the fill brush as it is.
                    if (dpolig.czyJestWykresem)
                    {
                        VisualBrush wypelnienie = Opcje.DajVisualBrushObc(dpolig.kolorWypelnienia);
                        Poligon.Fill = wypelnienie;
                    }
                    else
                    {
                        Poligon.Fill = dpolig.kolorWypelnienia;
                    }
                    Poligon.Stroke = dpolig.kolorObrysu;
                    Poligon.StrokeThickness = dpolig.grubosc;
                    Poligon.HorizontalAlignment = HorizontalAlignment.Center;
                    Poligon.VerticalAlignment = VerticalAlignment.Center;
                    Poligon.Opacity = dpolig.przezroczystosc;
                    // ZIndex decides stacking among the mixed shapes and labels, independent of
                    // the order they are added.
                    Panel.SetZIndex(Poligon, dpolig.ZIndex);
                    myCanvas.Children.Add(Poligon);
                    // Only polygons carry the czyDoDWG flag onto their CDMObiekt entry.
                    CDMObiekt objCan = new CDMObiekt("Polygon", Poligon);
                    objCan.czyRysPoligonWDWG = dpolig.czyDoDWG;
                    kolekcjaObjNaCanvas.Add(objCan);
                }               
                //Linie
                List<daneLinia> tmpL = ElemDoNar.listaLinii;
                // An exception while building any line stops the remaining lines; lines already
                // added stay on the canvas, and drawing continues with circles.
                try
                {
                    foreach (daneLinia dlin in tmpL)
                    {
                        Linia = new Line();
                        Linia.X1 = dlin.X1;
                        Linia.Y1 = dlin.Y1;
                        Linia.X2 = dlin.X2;
                        Linia.Y2 = dlin.Y2;
                        Linia.HorizontalAlignment = HorizontalAlignment.Center;
                        Linia.VerticalAlignment = VerticalAlignment.Center;
                        Linia.Stroke = dlin.kolor;
                        Linia.StrokeThickness = dlin.grubosc;
                        Linia.Opacity = dlin.przezroczystosc;
                        Panel.SetZIndex(Linia, dlin.ZIndex);
                        myCanvas.Children.Add(Linia);
                        CDMObiekt objCan = new CDMObiekt("Line", Linia);
                        kolekcjaObjNaCanvas.Add(objCan);
                    }
                }
                catch(Exception e)
                {
                    // The failure is reported in a message box instead of being rethrown to the
                    // caller.
                    MessageBox.Show(e.Message);
                }

                //Circle
                List<daneCircle> tmpC = ElemDoNar.listaCircle;
                foreach (daneCircle dlin in tmpC)
                {
                    Ellipse circle = new Ellipse();
                    // The ellipse is 2R square and is placed at (X1-R, Y1-R), so (X1, Y1) is its
                    // centre: R=5, X1=20 gives width 10 and left 15.
                    circle.Width = dlin.R * 2;
                    circle.Height = dlin.R * 2;
                    circle.HorizontalAlignment = HorizontalAlignment.Center;
                    circle.VerticalAlignment = VerticalAlignment.Center;
                    circle.Stroke = dlin.kolorObrysu;
                    circle.Fill = dlin.kolorWypelnienia;
                    circle.StrokeThickness = dlin.grubosc;
                    circle.Opacity = dlin.przezroczystosc;
                    Panel.SetZIndex(circle, dlin.ZIndex);
                    myCanvas.Children.Add(circle);
                    // Set the position of the ellipse
                    Canvas.SetLeft(circle, dlin.X1 - dlin.R);
                    Canvas.SetTop(circle, dlin.Y1 - dlin.R);
                    CDMObiekt objCan = new CDMObiekt("Circle", circle);
                    kolekcjaObjNaCanvas.Add(objCan);
                }
                //Luki
                foreach (daneLuk luk in ElemDoNar.listaLukow)
                {

                    Vector center = new Vector(luk.x, luk.y);
                    // DrawArc adds the path to the canvas itself, which is why this loop only
                    // registers it in the collection.
                    Path Luk = new Path();
                    DrawArc(ref Luk, center, luk.radius, luk.start_angle, 
                        luk.end_angle, myCanvas, luk.lukDir);

                    // These assignments replace the black stroke of thickness 2 that DrawArc sets
                    // as a default.
                    Luk.Stroke = luk.kolor;
                    Luk.StrokeThickness = luk.grubosc;
                    Luk.Opacity = 1;

                    CDMObiekt objCan = new CDMObiekt("Luk", Luk);
                    kolekcjaObjNaCanvas.Add(objCan);
                }

                //Labele z napisami - labele do edycji (Window_Charakterystyka_R)             
                foreach (daneLabel dlab in ElemDoNar.listaPunktow)
                {
                    // With an empty variable name the label shows just the value, otherwise "name
                    // = value".
                    string dodr = (dlab.nazwaZmiennej == "") ? "" : " = ";
                    Label lab = new Label() { Content = dlab.nazwaZmiennej + dodr + dlab.wartosc };
                    lab.HorizontalContentAlignment = HorizontalAlignment.Center;
                    lab.VerticalContentAlignment = VerticalAlignment.Center;
                    lab.Foreground = dlab.kolor;
                    lab.BorderBrush = dlab.kolor;
                    lab.BorderThickness = new Thickness(0.5);
                    lab.Opacity = dlab.opacity;
                    lab.FontSize = dlab.fontSize;
                    // Editable labels are marked by the active-textbox background from Opcje, the
                    // rest by the inactive one.
                    lab.Background = dlab.czyDoEdycji ? Opcje.kolorAktywnegoTB: Opcje.kolorNieaktywnegoTB;
                    lab.Padding = new Thickness(2, 2, 2, 2);
                    Panel.SetZIndex(lab, dlab.ZIndex);
                    myCanvas.Children.Add(lab);
                    if (dlab.czyDoEdycji)
                    {
                        // MouseDownEvent is wired through the handler's LabelClick, so clicking an
                        // editable label goes to TBEventHandlers.
                        if (TBNaCanvasHandler != null)
                            lab.AddHandler(UIElement.MouseDownEvent, new RoutedEventHandler(TBNaCanvasHandler.LabelClick));
                    }
                    //Nadaj nazwe [jak label ma nazwe to można wysunąć z niego OX i OY,
                    //OX określa kierunek na X a OY na Y, zatem potrwzone są wartości kier.prz.B i kier.prz.H]
                    try { lab.Name = dlab.nazwaZmiennej;  } catch { }

                    //ustaw wymiary
                    lab.Width = dlab.labW;
                    lab.Height = dlab.labH;

                    //wylicz przesunięcie
                    double left = dlab.X + dlab.kierPrzesB * lab.Width;
                    // The offsets are multiples of the label's own size: with kierPrzesB = -0.5
                    // and Width 60, X = 100 gives left 70, so the label is centred on X; top works
                    // the same way with the height.
                    double top = dlab.Y + dlab.kierPrzesH * lab.Height;
                    
                   
                    // Set the position of the label
                    Canvas.SetLeft(lab, left);
                    Canvas.SetTop(lab, top);
                    CDMObiekt objCan = new CDMObiekt("Label", lab);
                    kolekcjaObjNaCanvas.Add(objCan);
                }
                //Labele z napisami - labele proste, bez możliwości edycji (tytuł szkicu lub labele informacyjne)
                foreach (daneLabel2 dlab in ElemDoNar.listaPunktow2)
                {
                    Label lb = new Label() { Content = dlab.tekst };
                    lb.HorizontalContentAlignment = HorizontalAlignment.Center;
                    lb.VerticalContentAlignment = VerticalAlignment.Center;
                    lb.Foreground = dlab.kolor;
                    lb.FontSize = dlab.fontSize;
                    lb.Background = Brushes.Gray;
                    lb.Opacity = 0.7;
                    lb.Padding = new Thickness(0, 0, 0, 0);
                    Panel.SetZIndex(lb, dlab.ZIndex);
                    myCanvas.Children.Add(lb);
                   
                    // NaN lets the label size itself to its text, so the offsets below are scaled
                    // by font size because the real size is not known yet.
                    lb.Width = double.NaN;
                    lb.Height = double.NaN;

                    //wylicz transformację, tak, aby punkt X pokrywał się z elementem przesuniętym w kierunku OY i OX
                    double left = dlab.X + dlab.kierPrzesB * dlab.fontSize;
                    // Example: kierPrzesH = -1 with font size 12 and Y = 50 gives top 38.
                    double top = dlab.Y + dlab.kierPrzesH * dlab.fontSize;

                    // Set the position of the label
                    Canvas.SetLeft(lb, left);
                    Canvas.SetTop(lb, top);
                    CDMObiekt objCan = new CDMObiekt("Label", lb);
                    kolekcjaObjNaCanvas.Add(objCan);
                }
                //Labele z napisami - labele informacyjne;
                foreach (daneLabel3 dlab in ElemDoNar.listaPunktow3)
                {
                   
                    string tmp1E = dlab.narzuconaJednostkaOpcj;
                    Label lb = new Label() { Content = dlab.nazwaObc + dlab.tekstOpcjonalny + " = " + dlab.wartosc + tmp1E};
                    lb.HorizontalContentAlignment = HorizontalAlignment.Center;
                    lb.VerticalContentAlignment = VerticalAlignment.Center;
                    lb.Foreground = dlab.kolorTekstu;
                    lb.BorderBrush = Brushes.Transparent;
                    lb.Opacity = 0.6;
                    lb.FontSize = dlab.fontSize;
                    lb.Background= dlab.kolorTla;
                    lb.Padding = new Thickness(0, 0, 0, 0);
                    Panel.SetZIndex(lb, dlab.ZIndex);
                    myCanvas.Children.Add(lb);

                    // Measuring with unlimited space fills DesiredSize before layout, giving a
                    // height that already includes padding and border.
                    lb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    Size labelSize = lb.DesiredSize;

                    //wylicz transformację, tak, aby punkt X pokrywał się z elementem przesuniętym w kierunku OY i OX
                    //i z uwzględnieniem wady Labeli Wpfowej że odczytuje wymiar po uwzględnieniu właściwości paddint oraz border
                    double left = dlab.X + dlab.kierPrzesB;
                    // The horizontal offset is added as a raw distance, while the vertical one is
                    // scaled by the measured height: kierPrzesH = -0.5 and height 20 puts the
                    // label 10 above Y.
                    double top = dlab.Y + dlab.kierPrzesH * labelSize.Height;

                    // Set the position of the label
                    Canvas.SetLeft(lb, left);
                    Canvas.SetTop(lb, top);
                    CDMObiekt objCan = new CDMObiekt("Label", lb);
                    kolekcjaObjNaCanvas.Add(objCan);
                }

                //Labele z tekstem zwykłym niedynamiczyzm, jako tło używa się istniejących dowolnych, stałych tekstów,
                //też tytułów
                foreach (daneTekstu dlab in ElemDoNar.listaTekstow)
                {
                    Label lab = new Label() { Content = dlab.tekst};
                    // These labels take their alignment, size and frame width directly from the
                    // data object instead of deriving them.
                    lab.HorizontalContentAlignment = dlab.HorizontalAlignment;
                    lab.VerticalContentAlignment = dlab.VerticalAlignment;
                    lab.Width = dlab.B;
                    lab.Height = dlab.H;
                    lab.Foreground = dlab.kolorTekstu;
                    lab.BorderBrush = dlab.kolorRamki;
                    lab.BorderThickness = new Thickness(dlab.grRamki, dlab.grRamki, dlab.grRamki, dlab.grRamki);
                    lab.Background = dlab.kolorTla;                                        
                    lab.Opacity = dlab.Opacity;
                    lab.FontSize = dlab.fontSize;
                    Canvas.SetLeft(lab, dlab.X);
                    Canvas.SetTop(lab, dlab.Y);
                    // Luz is used as equal padding on all four sides.
                    lab.Padding = new Thickness(dlab.Luz, dlab.Luz, dlab.Luz, dlab.Luz);
                    Panel.SetZIndex(lab, dlab.ZIndex);
                    myCanvas.Children.Add(lab);

                    Canvas.SetLeft(lab, dlab.X);
                    Canvas.SetTop(lab, dlab.Y);
                   
                    CDMObiekt objCan = new CDMObiekt("Label", lab);
                    kolekcjaObjNaCanvas.Add(objCan);
                }
            }
        }
        /// <summary>
        /// Metoda pozwala dodać obiekt wycinka łuku (np koła lub elipsy) do przekazanego canvasu
        /// </summary>
        /// <param name="radius">promień</param>
        /// <param name="start_angle">minimalny kąt</param>
        /// <param name="end_angle">maksymalny kąt</param>
        public void DrawArc(ref Path Luk, Vector center, double radius, double start_angle, 
            double end_angle, Canvas canvas, SweepDirection archDir = SweepDirection.Counterclockwise)
        {
            // Default stroke, meant to be overwritten by callers that have their own colour and
            // thickness.
            Luk.Stroke = System.Windows.Media.Brushes.Black;
            Luk.StrokeThickness = 2;

            // Set the position of the path
            System.Windows.Controls.Canvas.SetLeft(Luk, 0);
            System.Windows.Controls.Canvas.SetTop(Luk, 0);

            // Both angles are brought into [0, 2π): for -π/2, the remainder is -π/2, adding 2π
            // gives 3π/2, and the final remainder keeps 3π/2.
            start_angle = (start_angle % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
            end_angle = (end_angle % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
            // Swapping makes start the smaller angle, so the sweep direction alone decides which
            // side of the circle is drawn.
            if (end_angle < start_angle)
            {
                double tmp = end_angle;
                end_angle = start_angle;
                start_angle = tmp;
            }
            PathGeometry geometry = new PathGeometry();
            PathFigure figure = new PathFigure();

            ArcSegment arc = new ArcSegment();
            arc.IsLargeArc = false;
            double startX = 0;
            double startY = 0;
            // CDM.Polar writes into the ref variables the point for this centre, angle and radius;
            // it is used for both ends of the arc.
            CDM.Polar(center.X, center.Y, start_angle, radius, ref startX, ref startY);
            figure.StartPoint = new Point(startX, startY);
            
            
            double x = 0;
            double y = 0;
            CDM.Polar(center.X, center.Y, end_angle, radius, ref x, ref y);
            arc.Point = new Point(x, y);
            // Equal radii make the segment circular rather than elliptical.
            arc.Size = new System.Windows.Size(radius, radius);
            arc.SweepDirection = archDir;

            
            figure.Segments.Add(arc);
            geometry.Figures.Add(figure);
            // The path is placed at canvas origin, so the geometry's points are canvas
            // coordinates.
            Luk.Data = geometry;
            // Add the path to the canvas
            canvas.Children.Add(Luk);


        }
    }
}
