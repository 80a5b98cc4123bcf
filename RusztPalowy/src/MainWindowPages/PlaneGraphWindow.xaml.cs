/*
 * Shows a pile's reinforcement check as two plots in a side window. The first plots N against
 * moment, with axes labelled N and Mw; the second plots the two moments against each other. On
 * load the window sizes and places itself relative to the main window. DrawGraph then clears what
 * both canvases drew before, works out a shared scale from the N range, and builds each plot from
 * graphData.res. Each builder draws the axes, the checked load point, the closed polygon of stored
 * points and the boundary point, then publishes the utilisation text and the pass flag that the
 * bindings read.
 */
using LC_CDM;
using LC_Szkicowniki;
using LC_Visual;
using RusztPalowy.WalidacjaKonwertery;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace RusztPalowy.MainWindowPages
{
    public partial class PlaneGraphWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Owner window. Its size, position, RightExpander and TopMenu decide where
        /// graphWindow_Loaded places this window.
        /// </summary>
        private readonly MainWindow Mw;
        /// <summary>
        /// Tracks the objects drawn on graphCanvas so DrawGraph can remove the previous drawing
        /// before adding a new one.
        /// </summary>
        public CDMKolekcjaObiektowNarysowanych kolekcjaObjNaCanvas;
        /// <summary>
        /// Same tracking for graphCanvas2, which holds the moment-against-moment plot.
        /// </summary>
        public CDMKolekcjaObiektowNarysowanych kolekcjaObjNaCanvas2;

        public event PropertyChangedEventHandler PropertyChanged;
        // Create the OnPropertyChanged method to raise the event 
        public void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Source data for both plots. Every DrawGraph call replaces it, even with null.
        /// </summary>
        public Zbrojenie.ReinfData graphData { get; set; }
        private string _resultT;
        /// <summary>
        /// Utilisation text of the N check, copied from resNM_grid. It binds through DataContext =
        /// this, which is set on load.
        /// </summary>
        public string resultT { get => _resultT; set { _resultT = value; OnPropertyChanged(); } }
        private string _result2T;
        public string result2T { get => _result2T; set { _result2T = value; OnPropertyChanged(); } }
        private bool _res1Ok;
        /// <summary>
        /// True when result_NM, rounded to three decimals, does not exceed 1.
        /// </summary>
        public bool res1Ok { get => _res1Ok; set { _res1Ok = value; OnPropertyChanged(); } }
        private bool _res2Ok;
        public bool res2Ok { get => _res2Ok; set { _res2Ok = value; OnPropertyChanged(); } }

        /// <summary>
        /// GiveScale writes both values at the start of DrawGraph, and both builders read them, so
        /// GiveScale must run first. scale is canvas units per result unit.
        /// </summary>
        double scale = 1, axisY = 0.85;
        /// <summary>
        /// Line thickness of the outline segments.
        /// </summary>
        double gr = 3;
        /// <summary>
        /// Outline colour, read from the application resources once, when the window is created.
        /// </summary>
        SolidColorBrush graphColor = (SolidColorBrush)System.Windows.Application.Current.Resources["Brush_distinctColor"];
        SolidColorBrush axisColor = Brushes.Black;

        /// <summary>
        /// Stores only the owner and the data. Drawing waits for Loaded because it needs the
        /// laid-out canvas sizes.
        /// </summary>
        public PlaneGraphWindow(MainWindow Mw, Zbrojenie.ReinfData graphData)
        {
            InitializeComponent();
            this.Mw = Mw;
            this.graphData = graphData;
            kolekcjaObjNaCanvas = new CDMKolekcjaObiektowNarysowanych();
            kolekcjaObjNaCanvas2 = new CDMKolekcjaObiektowNarysowanych();
        }

        private void graphWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = this;
            this.Width = 0.2 * Mw.ActualWidth;
            this.Height = 0.9 * Mw.ActualHeight;
            // These return the real screen position even when the main window is maximized, where
            // Left and Top alone would not.
            var left = Mw.GetWindowLeft();
            var top = Mw.GetWindowTop();
            // Puts this window's right edge against the left edge of the main window's
            // RightExpander. Top sits 30 units below the top menu.
            Left = left + Mw.ActualWidth - Mw.RightExpander.ActualWidth - this.ActualWidth;
            Top = top + Mw.TopMenu.Height + 30;
            // Drawn here rather than in the constructor because the canvases report zero
            // ActualWidth and ActualHeight before layout.
            DrawGraph(graphData);
        }

        /// <summary>
        /// Can be called again with new data to refresh both plots. A null argument is stored, but
        /// the current drawings are left as they are.
        /// </summary>
        public void DrawGraph(Zbrojenie.ReinfData graphData)
        {
            this.graphData = graphData;
            if (graphData != null)
            {
                var rysownik = new Kreslarz2D();
                // Removes what the previous call drew before new objects are added.
                kolekcjaObjNaCanvas.Usun(graphCanvas);
                kolekcjaObjNaCanvas2.Usun(graphCanvas2);
                ElementyDoNarysowania rysunek, rysunek2;
                // Canvas sizes are truncated to whole units.
                int myCanvas_H = (int)graphCanvas.ActualHeight;
                int myCanvas_W = (int)graphCanvas.ActualWidth;
                int myCanvas2_H = (int)graphCanvas2.ActualHeight;
                int myCanvas2_W = (int)graphCanvas2.ActualWidth;



                // The scale comes from the first canvas's height and is reused for the second
                // plot, so both plots use the same units per pixel.
                scale = GiveScale(myCanvas_H, out axisY);
                rysunek = GiveGraph_NM_Elements(myCanvas_H, myCanvas_W);
                rysownik.DodajObiektyNaCanvas(kolekcjaObjNaCanvas, rysunek, graphCanvas, this);

                rysunek2 = GiveGraph_MM_Elements(myCanvas2_H, myCanvas2_W);
                rysownik.DodajObiektyNaCanvas(kolekcjaObjNaCanvas2, rysunek2, graphCanvas2, this);
            }
        }

        /// <summary>
        /// Builds the N plot. If plane_NM is null it returns an empty drawing, and resultT and
        /// res1Ok keep their previous values.
        /// </summary>
        public ElementyDoNarysowania GiveGraph_NM_Elements(int myCanvas_H, int myCanvas_W)
        {
            // axisY has already been set by GiveScale. It is passed here with 0.5 and also sets
            // the length of the N axis below.
            ElementyDoNarysowania rysunek = new ElementyDoNarysowania(myCanvas_H, myCanvas_W, 0.5, axisY, Jednostki.Milimetry, Skala.i1do1);

            if (graphData.res.plane_NM == null)
                return rysunek;

            // Rysuje osie
            CDMPunkt S1 = new CDMPunkt();
            // S2 ends the Mw axis at 0.45 of the canvas width from the origin S1. S3 ends the N
            // axis at 0.95 of the height share given by axisY.
            CDMPunkt S2 = S1.PolarP(0.45 * myCanvas_W, false);
            CDMPunkt S3 = S1.PolarG(axisY * 0.95 * myCanvas_H, false);
            rysunek.DodajLinie(S1, S3, axisColor);
            rysunek.DodajGrot(Grot.WypelnionyTrojkat, S3, -Math.PI / 2, 40, 12, axisColor, axisColor);
            rysunek.DodajTekst(S3, axisColor, Brushes.Transparent, Brushes.Transparent, 1, 16, "N", 40, 22, Pozycja.srodkowe);
            rysunek.DodajLinie(S1, S2, axisColor);
            rysunek.DodajGrot(Grot.WypelnionyTrojkat, S2, 0, 40, 12, axisColor, axisColor);
            rysunek.DodajTekst(S2.PolarG(30, false).PolarL(50, false), axisColor, Brushes.Transparent, Brushes.Transparent, 1, 16, "Mw", 50, 22, Pozycja.lewe);

            // Marks the checked load with a yellow halo and a blue dot, joined to the origin by a
            // yellow line.
            var pointToCheck = GivePointToCheck(scale);
            rysunek.DodajCircle(pointToCheck, 7, Brushes.Yellow, Brushes.Black, 0.1, 0.8, 3);
            rysunek.DodajCircle(pointToCheck, 3, Brushes.Blue, Brushes.Black, 0.1, 1, 3);

            rysunek.DodajLinie(S1, pointToCheck, Brushes.Yellow, 2.0, 0.8, 3);

            var ress = graphData.res;
            var list = ress.plane_NM.listaPkt;
            // The list needs at least one point. With n stored points the loop draws n segments,
            // the last one leading back to the first.
            list.Add(list[0]); // Do pętli zostawiam punkt o 1 mniej niż się dodaje element wykresu. Robię tak by się dało go połączyć z przedwstawnim jeszcze raz
            for (int i = 0; i < list.Count - 1; i++)
            {
                // Stored coordinates are only multiplied by scale; their signs stay as stored.
                CDMPunkt pkt1 = new CDMPunkt(list[i].X * scale, list[i].Y * scale);
                CDMPunkt pkt2 = new CDMPunkt(list[i + 1].X * scale, list[i + 1].Y * scale);
                rysunek.DodajLinie(pkt1, pkt2, graphColor, gr);
            }
            // Removing the temporary copy of the first point leaves the list as it was before the
            // loop.
            list.RemoveAt(list.Count - 1);
            CDMPunkt scaledBoundPoint = null;

            if (ress.boundary_point_NM != null)
            {
                // All three coordinates are scaled, and the point is drawn as a small black dot.
                scaledBoundPoint = new CDMPunkt(scale * ress.boundary_point_NM.X, scale * ress.boundary_point_NM.Y, scale * ress.boundary_point_NM.Z);
                rysunek.DodajCircle(scaledBoundPoint, 3, Brushes.Black, Brushes.Black, 0.1, 1, 2);
            }
            resultT = ress.resNM_grid;
            // Rounding to three decimals decides the pass. For example, 1.0004 becomes 1.000 and
            // passes, while 1.0006 becomes 1.001 and fails.
            res1Ok = !(Math.Round(ress.result_NM, 3) > 1);

            SolidColorBrush circleColor;
            // Jeśli dany punkt mieści się w wewnątrz i na wykresie, to przedłużam linię przeciągającą się przez jego wielkość na sam boundary_point
            if (Math.Round(ress.result_NM, 3) <= 1)
            {
                circleColor = Brushes.LightGreen;
                // The black link is drawn only when a boundary point exists.
                if (scaledBoundPoint != null)
                    rysunek.DodajLinie(pointToCheck, scaledBoundPoint, Brushes.Black, 0.7, 1, 2);
            }
            else
            {
                circleColor = Brushes.Red;
            }
            // Final ring around the checked point: green when it passed, red when it failed.
            rysunek.DodajCircle(pointToCheck, 12, Brushes.Transparent, circleColor, 3, 1, 2);
            return rysunek;
        }

        /// <summary>
        /// Builds the moment plot the same way as the N plot, with the origin centred and the scale
        /// taken from the N range. A null plane_MM returns an empty drawing and leaves result2T and
        /// res2Ok unchanged.
        /// </summary>
        public ElementyDoNarysowania GiveGraph_MM_Elements(int myCanvas_H, int myCanvas_W)
        {
            ElementyDoNarysowania rysunek = new ElementyDoNarysowania(myCanvas_H, myCanvas_W, 0.5, 0.5, Jednostki.Milimetry, Skala.i1do1);

            if (graphData.res.plane_MM == null)
                return rysunek;

            // Rysuje osie
            CDMPunkt S1 = new CDMPunkt();
            CDMPunkt S2 = S1.PolarP(0.45 * myCanvas_W, false);
            // The vertical axis is 0.475 of the canvas height, half of the 0.95 used in the N
            // plot.
            CDMPunkt S3 = S1.PolarG(0.950 / 2 * myCanvas_H, false);
            rysunek.DodajLinie(S1, S3, axisColor);
            rysunek.DodajGrot(Grot.WypelnionyTrojkat, S3, -Math.PI / 2, 40, 12, axisColor, axisColor);
            rysunek.DodajTekst(S3, axisColor, Brushes.Transparent, Brushes.Transparent, 1, 16, "My", 40, 22, Pozycja.srodkowe);
            rysunek.DodajLinie(S1, S2, axisColor);
            rysunek.DodajGrot(Grot.WypelnionyTrojkat, S2, 0, 40, 12, axisColor, axisColor);
            rysunek.DodajTekst(S2.PolarG(30, false).PolarL(30, false), axisColor, Brushes.Transparent, Brushes.Transparent, 1, 16, "Mz", 30, 22, Pozycja.lewe);

            // Horizontal position comes from Mz and vertical from My, using the same scale as the
            // N plot.
            var pointToCheck = GivePointToCheck2(scale);
            rysunek.DodajCircle(pointToCheck, 7, Brushes.Yellow, Brushes.Black, 0.1, 0.8, 3);
            rysunek.DodajCircle(pointToCheck, 3, Brushes.Blue, Brushes.Black, 0.1, 1, 3);
            rysunek.DodajLinie(S1, pointToCheck, Brushes.Yellow, 2.0, 0.8, 3);

            double lineAngle = Math.Round(CDM.angle(S1, pointToCheck), 4);

            bool firstPoint = false;

            var ress = graphData.res;
            var list = ress.plane_MM.listaPkt;
            // Closes the polygon the same way as the N plot, so the list needs at least one point.
            list.Add(list[0]); // Do pętli zostawiam punkt o 1 mniej niż się dodaje element wykresu. Robię tak by się dało go połączyć z przedwstawnim jeszcze raz
            for (int i = 0; i < list.Count - 1; i++)
            {
                var p1 = list[i];
                var p2 = list[i + 1];
                CDMPunkt pkt1 = new CDMPunkt(scale * p1.X, scale * p1.Y);
                CDMPunkt pkt2 = new CDMPunkt(scale * p2.X, scale * p2.Y);
                if (!firstPoint)
                {
                    double p1_Angle = Math.Round(CDM.angle(S1, pkt1), 4);
                    double p2_Angle = Math.Round(CDM.angle(S1, pkt2), 4);
                    if (p1_Angle >= lineAngle && p2_Angle <= lineAngle)
                        firstPoint = true;
                }
                rysunek.DodajLinie(pkt1, pkt2, graphColor, gr);
            }
            list.RemoveAt(list.Count - 1);
            CDMPunkt scaledBoundPoint = null;

            if (ress.boundary_point_MM != null)
            {
                scaledBoundPoint = new CDMPunkt(scale * ress.boundary_point_MM.X, scale * ress.boundary_point_MM.Y, scale * ress.boundary_point_MM.Z);
                rysunek.DodajCircle(scaledBoundPoint, 3, Brushes.Black, Brushes.Black, 0.1, 1, 2);
            }
            result2T = ress.resMM_grid;
            // Same three-decimal rule as res1Ok.
            res2Ok = !(Math.Round(ress.result_MM, 3) > 1);



            SolidColorBrush circleColor;
            // Jeśli dany punkt mieści się w wewnątrz i na wykresie, to przedłużam linię przeciągającą się przez jego wielkość na sam boundary_point
            if (Math.Round(ress.result_MM, 3) <= 1)
            {
                circleColor = Brushes.LightGreen;
                if (scaledBoundPoint != null)
                    rysunek.DodajLinie(pointToCheck, scaledBoundPoint, Brushes.Black, 0.7, 1, 2);
            }
            else
            {
                circleColor = Brushes.Red;
            }
            rysunek.DodajCircle(pointToCheck, 12, Brushes.Transparent, circleColor, 3, 1, 2);
            return rysunek;
        }

        // Znajduję skalę rysunku tak, by wykres miał zadaną wysokość
        private double GiveScale(int myCanvas_H, out double axY)
        {
            // Example: Nmax3D 2000, Nmin3D -500 and canvas height 500 give Height 2500, axY 0.8
            // and scale 0.9 × 500 / 2500 = 0.18.
            var res = graphData.res;
            double MaxN = res.Nmax3D;
            double Height = MaxN - res.Nmin3D;

            // When the whole N range is positive, axY is fixed at 0.9. Otherwise it is the
            // positive part's share of the range.
            if (res.Nmin3D > 0)
                axY = 0.9;
            else
                axY = MaxN / Height;
            // A zero range returns scale 1, which avoids dividing by zero. axY has already been
            // assigned by this point.
            if (Height == 0)
                return 1.0;
            // The full N range fills 90% of the canvas height.
            return 0.90 * myCanvas_H / Height;
        }
        /// <summary>
        /// Places the checked load at ±M horizontally and -Fx vertically, both scaled. The sign is
        /// + when M is zero, when Mz and M share a sign, or when Mz is zero and My is positive;
        /// otherwise it is -. Example: My 3, Mz -4 and M 5 give sign -1, so x = -5 × scale.
        /// </summary>
        private CDMPunkt GivePointToCheck(double canvasScale)
        {
            double Mz = graphData.res.Mz;
            double My = graphData.res.My;
            double M_result = graphData.res.M;
            double sign = 1;
            if (M_result == 0 || Mz / M_result > 0 || (Mz == 0 && My > 0))
                sign = 1;
            else sign = -1;
            return new CDMPunkt(canvasScale * sign * M_result, -canvasScale * graphData.res.Fx);
        }
        /// <summary>
        /// Maps Mz to the horizontal and -My to the vertical, both scaled.
        /// </summary>
        private CDMPunkt GivePointToCheck2(double canvasScale)
        {
            double Mz = graphData.res.Mz;
            double My = graphData.res.My;
            return new CDMPunkt(canvasScale * Mz, -canvasScale * My);
        }
    }
}
