/*
 * Interactive road-profile editor. It reads the data file whose path is stored in the registry and
 * draws the axes, terrain, labelled extra stations and an editable grade line with grips and slope
 * labels. The grade line is edited through lstPktPolyline, a working copy of DN.NIWELETA: left
 * click adds or drags points, right click deletes, the wheel zooms, middle drag pans and a middle
 * double-click fits the view. After each change the list is sorted, rounded and thinned, redrawn,
 * the area between grade and terrain is recomputed, and a snapshot is kept for undo and redo. Grip
 * index i must always match lstPktPolyline[i], and every pixel-to-metre conversion depends on the
 * current canvas height and scales. OK writes the list back into DN and the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Win32;

namespace NiweletaDrogi
{



    public partial class MainWindow : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// Two middle-button presses closer than 50 ms count as a double click and trigger
        /// fit-to-view in canvas_PreviewMouseDown.
        /// </summary>
        private readonly TimeSpan _doubleClickThreshold = TimeSpan.FromMilliseconds(50);
        public bool czyRobicShow = true;


        /// <summary>
        /// Grip squares in the same order as lstPktPolyline, so list index doubles as point index;
        /// rebuilt on each grade-line redraw.
        /// </summary>
        private List<Rectangle> LstGrayRectangle = new List<Rectangle>();
        /// <summary>
        /// Slope labels currently on the canvas, kept so the next grade-line redraw can remove
        /// them.
        /// </summary>
        private List<TextBlock> textBlocks = new List<TextBlock>();
        /// <summary>
        /// Also the hit radius in pixels used by MouseIsOverGrip.
        /// </summary>
        int BRec = 10; // Constant rectangle width and height

        // Main dynamic Points list
        private List<(double, double, double)> lstPktPolyline = new List<(double, double, double)>();

        /// <summary>
        /// Undo history of grade-line snapshots; licznik_LSTlstPktPolyline indexes the current one.
        /// </summary>
        private List<List<(double, double, double)>> LSTlstPktPolyline = new List<List<(double, double, double)>>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private double _rLukuPionowego;
        /// <summary>
        /// Value given as the third item of each newly added grade point; saved to and restored
        /// from the registry.
        /// </summary>
        public double RLukuPionowego
        {
            get => _rLukuPionowego;
            set
            {
                _rLukuPionowego = value;
                OnPropertyChanged(nameof(RLukuPionowego));
            }
        }

        private DateTime _lastMiddleClickTime;
        private Popup codePopup = new Popup();

        /// <summary>
        /// A wheel step multiplies both scales by 0.7 (zoom in, since a smaller scale number draws
        /// larger) or by 1.3 (zoom out).
        /// </summary>
        const double ZoomFactor = 0.3;

        /// <summary>
        /// Lower and upper limits for the wheel zoom; PokazCalyWykres overwrites the maximums with
        /// the fit-to-view scale.
        /// </summary>
        private int _scaleYMin;


        private int _scaleYMax;


        private int _scaleXMin;

        private int _scaleXMax;

        /// <summary>
        /// Font size for axis labels, slope labels and extra-station labels; it also sets the
        /// slope-label lift and a fifth of it sets the extra-label offset.
        /// </summary>
        private int _textHight;
        private string _aOver;
        private string _cursorXmer;
        private string _cursorYmer;
        /// <summary>
        /// Debounces window resizing: a redraw runs only 50 ms after the last size change.
        /// </summary>
        private DispatcherTimer resizeTimer;
        private double _scaleX;
        private double _scaleY;
        /// <summary>
        /// Metre offset between the grabbed point and the cursor at drag start, added during the
        /// drag so the point does not jump onto the cursor.
        /// </summary>
        private double OffsetX;
        private double OffsetY;
        private bool czyWyswietlacPopup;
        /// <summary>
        /// Index of the grip being dragged or deleted, written through MouseIsOverGrip's out
        /// parameter.
        /// </summary>
        private int nrAktualPkt;
        /// <summary>
        /// Index found by the hover check; only the cursor shape depends on it.
        /// </summary>
        private int nrAktualPktKursor;


        /// <summary>
        /// Horizontal drawing scale (1 : ScaleX). Equal values are ignored. Otherwise it schedules
        /// a debounced redraw, except while the wheel-zoom lock is set, because ScrollTimer_Tick
        /// then redraws itself before restoring the scroll position.
        /// </summary>
        public double ScaleX
        {
            get => _scaleX;
            set
            {
                if (_scaleX != value)
                {
                    _scaleX = value;
                    OnPropertyChanged(nameof(ScaleX));
                    if (!CzyBlokadaPrzerysowania)
                        InvalidateRedraw();
                }
            }
        }

        /// <summary>
        /// Same rule as ScaleX for the vertical scale, which may differ from it to exaggerate
        /// elevations.
        /// </summary>
        public double ScaleY
        {
            get => _scaleY;
            set
            {
                if (_scaleY != value)
                {
                    _scaleY = value;
                    OnPropertyChanged(nameof(ScaleY));
                    if (!CzyBlokadaPrzerysowania)
                        InvalidateRedraw();

                }
            }
        }

        public int ScaleYMin
        {
            get => _scaleYMin;
            set
            {
                _scaleYMin = value;
                OnPropertyChanged(nameof(ScaleYMin));
            }
        }

        public int ScaleYMax
        {
            get => _scaleYMax;
            set
            {
                _scaleYMax = value;
                OnPropertyChanged(nameof(ScaleYMax));
            }
        }

        public int ScaleXMin
        {
            get => _scaleXMin;
            set
            {
                _scaleXMin = value;
                OnPropertyChanged(nameof(ScaleXMin));
            }
        }

        public int ScaleXMax
        {
            get => _scaleXMax;
            set
            {
                _scaleXMax = value;
                OnPropertyChanged(nameof(ScaleXMax));
            }
        }

        /// <summary>
        /// Unlike the scales, every assignment notifies and schedules a redraw, even when the value
        /// is unchanged.
        /// </summary>
        public int TextHight
        {
            get => _textHight;
            set
            {
                _textHight = value;
                OnPropertyChanged(nameof(TextHight));
                if (!CzyBlokadaPrzerysowania)
                    InvalidateRedraw();
            }
        }

        /// <summary>
        /// Area text bound to the window, updated after every grade-line redraw.
        /// </summary>
        public string AOver
        {
            get => _aOver;
            set
            {
                _aOver = value;
                OnPropertyChanged(nameof(AOver));
            }
        }

        public string CursorXmer
        {
            get => _cursorXmer;
            set
            {
                _cursorXmer = value;
                OnPropertyChanged(nameof(CursorXmer));
            }
        }


        public string CursorYmer
        {
            get => _cursorYmer;
            set
            {
                _cursorYmer = value;
                OnPropertyChanged(nameof(CursorYmer));
            }
        }

        /// <summary>
        /// Right-hand margin in pixels: added to the canvas width and subtracted from the X-axis
        /// end.
        /// </summary>
        public double PixMarginOffset { get; set; }
        /// <summary>
        /// Top margin in pixels between the Y axis top and the canvas edge.
        /// </summary>
        public double PixMarginOffsetTop { get; set; }
        /// <summary>
        /// Space below the X axis for ticks and station labels; the axis sits this far above the
        /// canvas bottom.
        /// </summary>
        public double PixMarginOffsetBottom { get; set; }
        /// <summary>
        /// Space left of the Y axis for elevation labels; station XStart maps to this pixel X.
        /// </summary>
        public double PixMarginOffsetLeft { get; set; }
        public double TickSize { get; set; }

        /// <summary>
        /// Profile loaded from the file; the grade line reaches DN.NIWELETA only in OK_Click.
        /// </summary>
        public DaneNiwelety DN;
        /// <summary>
        /// Order matters here. The redraw timer must exist before any setter that calls
        /// InvalidateRedraw, and the file must be read before lstPktPolyline is copied. Controls
        /// referenced by the drawing code exist only after InitializeComponent.
        /// </summary>
        public MainWindow()
        {
            redrawTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(50)
            };
            redrawTimer.Tick += RedrawTimer_Tick;

            pathCSV = GetCSVFile();
            var (win_x, win_y) = GetWinPos();


            DN = CsvHandler.OdczytajCsv(pathCSV);
            ScaleYMin = 10;
            ScaleYMax = 2000;
            ScaleXMin = 50;
            ScaleXMax = 10000;


            PixMarginOffset = 100;
            PixMarginOffsetTop = 200;
            PixMarginOffsetBottom = 100;
            PixMarginOffsetLeft = 100;
            TickSize = 5;

            // A separate list, so edits do not touch DN.NIWELETA until OK is pressed.
            lstPktPolyline = DN.NIWELETA.Select(item => (item.Item1, item.Item2, item.Item3)).ToList();

            // DataContext is set before InitializeComponent so bindings made while loading the
            // markup resolve against this window.
            DataContext = this;
            InitializeComponent();

            // Position read from the registry; a missing or unparsable value gives 0.
            Left = win_x;
            Top = win_y;

            scrollTimer = new DispatcherTimer();
            scrollTimer.Interval = TimeSpan.FromMilliseconds(50);
            scrollTimer.Tick += ScrollTimer_Tick;


            Loaded += MainWindow_Loaded;


            resizeTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(50)
            };
            resizeTimer.Tick += ResizeTimer_Tick;

            this.SizeChanged += Window_SizeChanged;

            // These assignments schedule the first debounced redraw; MainWindow_Loaded later
            // replaces them with fit-to-view scales.
            ScaleX = 10000;
            ScaleY = 2000;
            CenterScrollViewerOnCanvas();
            canvas.MouseMove += CanDrawing_MouseMove_NotDown;

            // Restores RLukuPionowego and TextHight; the TextHight setter schedules another
            // redraw, which the debounce merges with the pending one.
            OdczytajUstawienia();

        }

        private DispatcherTimer redrawTimer;

        /// <summary>
        /// One-shot: the timer stops itself so a single burst of changes ends in exactly one
        /// DrawChart.
        /// </summary>
        private void RedrawTimer_Tick(object sender, EventArgs e)
        {
            redrawTimer.Stop();
            DrawChart();
        }

        /// <summary>
        /// Restarting the timer pushes the redraw 50 ms past the latest change, so rapid scale or
        /// font changes produce one redraw.
        /// </summary>
        private void InvalidateRedraw()
        {
            redrawTimer.Stop();
            redrawTimer.Start();
        }


        /// <summary>
        /// Returns the file path stored under a fixed subkey of HKEY_CURRENT_USER, or null if the
        /// key is missing or the value is not a string.
        /// </summary>
        private static string GetCSVFile()
        {
            string registryPath = System.IO.Path.Combine(@"SOFTWARE\DRADEREX\", "WymianaZBeStCAD", "Niweleta");

            using (var key = Registry.CurrentUser.OpenSubKey(registryPath))
            {
                if (key == null)
                    return null;

                try
                {
                    var value = key.GetValue("CSVPath");
                    return value as string;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Window position values are stored as strings. int.TryParse sets the out value to 0 on
        /// failure, so "abc" or a missing value gives 0 for that coordinate.
        /// </summary>
        private static (int, int) GetWinPos()
        {
            string registryPath = System.IO.Path.Combine(@"SOFTWARE\DRADEREX\", "WymianaZBeStCAD", "Niweleta");

            using (var key = Registry.CurrentUser.OpenSubKey(registryPath))
            {
                int x = 0;
                int y = 0;
                if (key == null)
                    return (x, y);

                try
                {
                    var valueX = key.GetValue("xWindowLocation");
                    int.TryParse(valueX as string, out x);
                }
                catch (Exception)
                {
                    return (x, y);
                }

                try
                {
                    var valueY = key.GetValue("yWindowLocation");
                    int.TryParse(valueY as string, out y);
                }
                catch (Exception)
                {
                    return (x, y);
                }

                return (x, y);
            }
        }


        /// <summary>
        /// Shows the cursor as station in km+m form and elevation with two decimals. It uses the
        /// same start values, scales, margins and canvas height as the drawing, so the readout
        /// matches what is drawn under the cursor.
        /// </summary>
        private void SetCoordinates(Point location)
        {

            var (CoordinateXInMeters, CoordinateYInMeters) = Przeliczanie.
                                            CoordinatesPixelsToMeters(location.X, location.Y,
                                                                      DN.XStart, DN.YStart,
                                                                      ScaleX, ScaleY,
                                                                      PixMarginOffsetLeft, PixMarginOffsetBottom,
                                                                      (int)canvas.Height);

            WriteCoordinatesInWindow($"km" + DajStringKM(CoordinateXInMeters) + "\n", $"{CoordinateYInMeters:F2}m");


        }

        private void WriteCoordinatesInWindow(string tekstX, string tekstY)
        {
            CursorXmer = tekstX;
            CursorYmer = tekstY;
            return;
        }

        /// <summary>
        /// Full rebuild. Clearing the canvas also removes grips, labels, extra-station lines and
        /// bubbles. The canvas is resized before anything is drawn because every mapping uses
        /// canvas.Height. The grade line is drawn last so it sits on top, and the resulting state
        /// is offered to the undo history.
        /// </summary>
        private void DrawChart()
        {
            if (canvas != null)
            {

                canvas.Children.Clear();

                SetCanvasPixelDimensions();

                DrawAxes();

                CanvasDrawer.DrawPolylineOnCanvas(canvas, DN.TEREN, DN.XStart, DN.YStart, (int)canvas.Height,
                            PixMarginOffsetLeft, PixMarginOffsetBottom, ScaleX, ScaleY, Brushes.Brown);


                CanvasDrawer.DrawAdditionalVerticalLines(canvas, DN.DODATKOWE, DN.XStart, DN.YStart, DN.YEnd, (int)canvas.Height,
                                         PixMarginOffsetLeft, PixMarginOffsetBottom, ScaleX,
                                         ScaleY, Brushes.DarkGray, Brushes.DarkGray, TextHight, TextHight / 5);



                UporzadkujIPrzerysujPolylinieNiweletyZeSpadkami();

                // The snapshot is taken after the redraw has rounded and thinned the list, and
                // ZAPISZ_STAN adds it only if it differs from the current one.
                ZAPISZ_STAN_lstPktPolyline();
            }

        }

        /// <summary>
        /// Fitting waits for Loaded because it needs the ScrollViewer's measured size.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            PokazCalyWykres();
        }

        /// <summary>
        /// Example: a 500 m station range at ScaleX 1000 is 500 mm on screen, about 1890 px, plus
        /// 100 px left and 100 px right margins.
        /// </summary>
        public void SetCanvasPixelDimensions()
        {
            // Oblicz szerokość i wysokość w pikselach

            double widthPixel = DpiHelper.MillimetersToPixels(Math.Abs(DN.XEnd - DN.XStart) * 1000 / ScaleX) + PixMarginOffsetLeft + PixMarginOffset;
            double heightPixel = DpiHelper.MillimetersToPixels(Math.Abs(DN.YEnd - DN.YStart) * 1000 / ScaleY) + PixMarginOffsetBottom + PixMarginOffsetTop;

            // Ustaw szerokość i wysokość Canvas w pikselach
            canvas.Width = widthPixel;
            canvas.Height = heightPixel;
        }

        // Metoda do rysowania osi
        private void DrawAxes()
        {
            // Tick spacing follows how many metres the visible viewport spans, not the whole
            // canvas, so the label density stays readable at any zoom.
            double canvasWidth = canvas.Width;
            double canvasHeight = canvas.Height;
            double viewportWidth = scrolViewer.ActualWidth;
            double viewportHeight = scrolViewer.ActualHeight;

            double mux = Przeliczanie.pix_mer(viewportWidth, ScaleX);
            double muy = Przeliczanie.pix_mer(viewportHeight, ScaleY);

            int mux3;


            // Rounded step by viewport span: for example 150 m visible gives 20 m ticks and 2000 m
            // visible gives 200 m ticks.
            if (mux < 50) { mux3 = 5; }
            else if (mux < 100) { mux3 = 10; }
            else if (mux < 200) { mux3 = 20; }
            else if (mux < 300) { mux3 = 30; }
            else if (mux < 400) { mux3 = 40; }
            else if (mux < 1000) { mux3 = 100; }
            else { mux3 = 200; }

            // Converts the chosen metre step into the pixel step used by DrawTicksX.
            double mux4 = Przeliczanie.mer_pix(mux3, ScaleX);

            int muy3;

            if (muy <= 5) { muy3 = 1; }
            else if (muy < 10) { muy3 = 2; }
            else if (muy < 20) { muy3 = 4; }
            else if (muy < 30) { muy3 = 6; }
            else if (muy < 40) { muy3 = 8; }
            else if (muy < 100) { muy3 = 10; }
            else { muy3 = 20; }

            double muy4 = Przeliczanie.mer_pix(muy3, ScaleY);


            // The X axis runs from the left margin to the right margin at the baseline that every
            // elevation mapping uses.
            Line xAxis = new Line
            {
                X1 = PixMarginOffsetLeft,
                X2 = canvasWidth - PixMarginOffset,
                Y1 = canvasHeight - PixMarginOffsetBottom,
                Y2 = canvasHeight - PixMarginOffsetBottom,
                Stroke = Brushes.Black,
                StrokeThickness = 2
            };

            // The Y axis runs from the top margin down to the baseline at the left margin.
            Line yAxis = new Line
            {
                X1 = PixMarginOffsetLeft,
                X2 = PixMarginOffsetLeft,
                Y1 = PixMarginOffsetTop,
                Y2 = canvasHeight - PixMarginOffsetBottom,
                Stroke = Brushes.Black,
                StrokeThickness = 2
            };

            canvas.Children.Add(xAxis);
            canvas.Children.Add(yAxis);

            // Ticks z tekstem na obu osach
            DrawTicksX(canvasHeight, mux4, mux3);
            DrawTicksY(canvasHeight, muy4, muy3);
        }



        // Metoda do rysowania znaczników na osi X
        private void DrawTicksX(double pixHeight, double skokXpix, int skokXmer)
        {
            // val and i advance together, so tick n sits at n * skokXpix px and is labelled XStart
            // + n * skokXmer. Example: XStart 1200 with 20 m steps gives labels 1+200, 1+220 and
            // so on.
            int val = 0;  // Start od 0 w skali logicznej

            // i steps in pixels from 0 to the length XEnd - XStart; the label value val counts up in
            // metres separately from the pixel step.
            for (double i = 0; i <= Przeliczanie.mer_pix(DN.XEnd - DN.XStart, ScaleX); i += skokXpix)
            {
                double x = PixMarginOffsetLeft + i;
                Line tickX = new Line
                {
                    X1 = x,
                    Y1 = pixHeight - PixMarginOffsetBottom,
                    X2 = x,
                    Y2 = pixHeight - PixMarginOffsetBottom + TickSize,
                    Stroke = Brushes.Black,
                    StrokeThickness = 1
                };
                canvas.Children.Add(tickX);

                // Dodanie tekstu pod znacznikiem
                TextBlock textX = new TextBlock
                {
                    Text = DajStringKM(DN.XStart + val),
                    FontSize = TextHight
                };
                // A fixed 10 px shift only roughly centres the label under the tick; label width
                // is not measured.
                Canvas.SetLeft(textX, x - 10);  // Wyśrodkowanie tekstu pod znacznikiem
                Canvas.SetTop(textX, pixHeight - PixMarginOffsetBottom + TickSize + 2); // Tekst poniżej znacznika
                canvas.Children.Add(textX);

                val += skokXmer;  // Zwiększ wartość logiczną o pełny skok w metrach
            }
        }

        /// <summary>
        /// Formats a station as kilometres+metres. 1200 gives "1+200", 1005 gives "1+5" (no zero
        /// padding), and 1234.5 gives "1+234.5". A fraction that rounds to .0, such as 234.04,
        /// loses its decimals after trimming.
        /// </summary>
        private string DajStringKM(double x)
        {
            int kilometry = (int)(x / 1000);
            double metry = x % 1000;

            // Sprawdź, czy metry są liczbą całkowitą
            if (metry % 1 == 0)
            {
                return $"{kilometry}+{(int)metry}";
            }
            else
            {
                // Zaokrąglij do jednego miejsca po przecinku i usuń końcowe zera
                string formattedMetry = metry.ToString("F1").TrimEnd('0').TrimEnd('.');
                return $"{kilometry}+{formattedMetry}";
            }
        }

        // Metoda do rysowania znaczników na osi Y
        private void DrawTicksY(double pixHeight, double skokYpix, int skokYmer)
        {
            // Unlike DrawTicksX, this loop steps in metres and converts each tick to pixels,
            // labelling YStart plus whole-metre steps.
            int val = 0;  // Start od 0 w skali logicznej

            // Iteracja od 0 do różnicy YEnd - YStart w metrach
            for (double i = 0; i <= DN.YEnd - DN.YStart; i += skokYmer)
            {
                double y = pixHeight - PixMarginOffsetBottom - Przeliczanie.mer_pix(i, ScaleY);
                Line tickY = new Line
                {
                    X1 = PixMarginOffsetLeft - TickSize,
                    Y1 = y,
                    X2 = PixMarginOffsetLeft,
                    Y2 = y,
                    Stroke = Brushes.Black,
                    StrokeThickness = 1
                };
                canvas.Children.Add(tickY);

                // Dodanie tekstu na lewo od znacznika
                TextBlock textY = new TextBlock
                {
                    Text = $"{DN.YStart + val}m",
                    FontSize = TextHight
                };
                // Labels use fixed offsets of 50 px left and 8 px up rather than measured text
                // size.
                Canvas.SetLeft(textY, PixMarginOffsetLeft - 50);  // Tekst na lewo od znacznika
                Canvas.SetTop(textY, y - 8); // Tekst przy znaczniku
                canvas.Children.Add(textY);

                val += skokYmer;  // Zwiększ wartość logiczną o pełną wartość z muy3
            }
        }


        /// <summary>
        /// Each size change restarts the timer, so continuous resizing redraws only after it pauses
        /// for 50 ms.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            resizeTimer.Stop();
            resizeTimer.Start();
        }

        private void ResizeTimer_Tick(object sender, EventArgs e)
        {
            resizeTimer.Stop();
            DrawChart();
        }

        /// <summary>
        /// Routing through the property keeps equal-value filtering and the debounced redraw in one
        /// place.
        /// </summary>
        private void ScaleX_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScaleX = e.NewValue;
        }

        private void ScaleY_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScaleY = e.NewValue;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            e.GetPosition(glownyGrid);

        }
        /// <summary>
        /// On a grip, the drag starts: the hover handler is replaced by the drag handlers and the
        /// metre offset to the point is stored. Elsewhere, the click adds a point at the cursor and
        /// the grade line is redrawn and snapshotted. In that path the hover handler removed here
        /// is re-attached at the end of the redraw.
        /// </summary>
        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            czyWyswietlacPopup = false;
            codePopup.IsOpen = false;
            // Get the mouse position relative to the Canvas
            Point mouse_pt = e.MouseDevice.GetPosition(canvas);

            // Is the mouse over a grip?
            if (MouseIsOverGrip(mouse_pt, out nrAktualPkt))
            {
                // Mouse-move handlers are swapped for the drag: the hover handler is removed and
                // the drag handler added, and the mouse-up handler puts the hover handler back.
                // The canvas captures the mouse, so the mouse-up comes even outside the canvas.
                canvas.MouseMove -= CanDrawing_MouseMove_NotDown;
                // Start dragging the grip point
                canvas.MouseMove += CanDrawing_MouseMove_MovingEndPoint;
                canvas.MouseUp += CanDrawing_MouseUp_MovingEndPoint;
                canvas.CaptureMouse();


                // The grabbed point's station and elevation in metres, compared with the cursor's
                // metre position to get the drag offset.
                Point pktPToL = new Point(lstPktPolyline[nrAktualPkt].Item1, lstPktPolyline[nrAktualPkt].Item2);
                var (locationInmeters_x, locationInmeters_y) = Przeliczanie.CoordinatesPixelsToMeters(mouse_pt.X, mouse_pt.Y, DN.XStart, DN.YStart, ScaleX, ScaleY, PixMarginOffsetLeft, PixMarginOffsetBottom, (int)canvas.Height);


                Point locationInmeters = new Point(locationInmeters_x, locationInmeters_y);


                // Example: point at station 120.0 and cursor mapping to 119.6 gives OffsetX 0.4,
                // so during the drag the point stays 0.4 m right of the cursor.
                OffsetX = pktPToL.X - locationInmeters.X;
                OffsetY = pktPToL.Y - locationInmeters.Y;
            }
            else
            {
                canvas.MouseMove -= CanDrawing_MouseMove_NotDown;

                DodajPunktDoPoliliniiii(mouse_pt);
                UporzadkujIPrzerysujPolylinieNiweletyZeSpadkami();
                ZAPISZ_STAN_lstPktPolyline();
                codePopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Deletes the grip's point only while more than two points remain, so the grade line
        /// always keeps at least two points; nothing happens when the click misses every grip.
        /// </summary>
        private void canvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

            czyWyswietlacPopup = false;
            codePopup.IsOpen = false;
            // Get the mouse position relative to the Canvas
            Point mouse_pt = e.MouseDevice.GetPosition(canvas);

            // Is the mouse over a grip?
            if (MouseIsOverGrip(mouse_pt, out nrAktualPkt) && lstPktPolyline.Count > 2)
            {
                Point usuwanyPunkt = new Point(lstPktPolyline[nrAktualPkt].Item1, lstPktPolyline[nrAktualPkt].Item2);

                // The list is redrawn immediately after, so grips are re-indexed before the next
                // hit test.
                lstPktPolyline.RemoveAt(nrAktualPkt);
                nrAktualPkt = 0;

                UporzadkujIPrzerysujPolylinieNiweletyZeSpadkami();

                ZAPISZ_STAN_lstPktPolyline();
            }
        }

        // Drop the grip.
        private void CanDrawing_MouseUp_MovingEndPoint(object sender, MouseEventArgs e)
        {
            // Undoes the handler swap made when the drag began. The redraw re-sorts the points,
            // since a drag can carry a point past its neighbours, and refreshes the line, slope
            // labels and area, which do not move during the drag.
            canvas.MouseMove += CanDrawing_MouseMove_NotDown;
            // Finished dragging this grip.
            canvas.MouseMove -= CanDrawing_MouseMove_MovingEndPoint;
            canvas.MouseUp -= CanDrawing_MouseUp_MovingEndPoint;
            canvas.ReleaseMouseCapture();

            UporzadkujIPrzerysujPolylinieNiweletyZeSpadkami();
            ZAPISZ_STAN_lstPktPolyline();
        }


        // Check if the mouse is over a grip and set the cursor.
        private void CanDrawing_MouseMove_NotDown(object sender, MouseEventArgs e)
        {
            // See what cursor we should display.
            Cursor desired_cursor = Cursors.Cross;



            // Get the mouse position relative to the Canvas
            Point mouse_pt = e.MouseDevice.GetPosition(canvas);

            // Only the cursor shape changes here: an arrow over a grip, a cross elsewhere.
            if (MouseIsOverGrip(mouse_pt, out nrAktualPktKursor))
            {
                desired_cursor = Cursors.Arrow;
            }

            // Display the desired cursor.

            if (canvas.Cursor != desired_cursor)
                canvas.Cursor = desired_cursor;



        }

        // The mouse is dragging a grip. Move the grip.
        private void CanDrawing_MouseMove_MovingEndPoint(object sender, MouseEventArgs e)
        {
            // Move the dragged control.
            // Get the mouse position relative to the Canvas
            Point mouse_pt = e.MouseDevice.GetPosition(canvas);

            // During the drag only the grip square moves; the point is updated in the list but the
            // polyline and labels wait for mouse-up.
            var (mouse_N, mouse_E) = Przeliczanie.CoordinatesPixelsToMeters(mouse_pt.X, mouse_pt.Y, DN.XStart, DN.YStart, ScaleX, ScaleY, PixMarginOffsetLeft, PixMarginOffsetBottom, (int)canvas.Height);


            double xdou = lstPktPolyline[nrAktualPkt].Item1;
            double ydou = lstPktPolyline[nrAktualPkt].Item2;

            double X = mouse_N + OffsetX;
            double Y = mouse_E + OffsetY;

            // The station is clamped to [XStart, XEnd]; elevation is not clamped.
            if (X < DN.XStart) { X = DN.XStart; }
            if (X > DN.XEnd) { X = DN.XEnd; }

            // The third item is carried over unchanged from the point's previous value.
            lstPktPolyline[nrAktualPkt] = (X, Y, lstPktPolyline[nrAktualPkt].Item3);

            var (x_new, y_new) = Przeliczanie.CoordinatesMeterToPixels(lstPktPolyline[nrAktualPkt].Item1, lstPktPolyline[nrAktualPkt].Item2, DN.XStart, DN.YStart, ScaleX, ScaleY, PixMarginOffsetLeft, PixMarginOffsetBottom, (int)canvas.Height);

            // Relies on grip index matching point index.
            Rectangle poz = LstGrayRectangle[nrAktualPkt];
            Canvas.SetLeft(poz, x_new - BRec / 2);
            Canvas.SetTop(poz, y_new - BRec / 2);
        }

        /// <summary>
        /// The wheel event is marked handled so the ScrollViewer does not also scroll. The scales,
        /// cursor positions and zoom direction are stored and the zoom runs 50 ms later. Several
        /// notches inside that window apply only the last direction once, because the tick
        /// multiplies the scale at that moment.
        /// </summary>
        private void canvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The lock stops the ScaleX and ScaleY setters from scheduling their own redraw;
            // ScrollTimer_Tick draws directly and then scrolls.
            CzyBlokadaPrzerysowania = true;
            e.Handled = true;

            WHEEL_ScaleXBefor = ScaleX;
            WHEEL_ScaleYBefor = ScaleY;

            WHEEL_cursorPositionOnCanvas = e.GetPosition(canvas);
            WHEEL_cursorPositionInScrollViewer = e.GetPosition(scrolViewer);
            WHEEL_scale = (e.Delta > 0) ? 1 - ZoomFactor : 1 + ZoomFactor;


            scrollTimer.Stop();
            scrollTimer.Start();
        }
        private DispatcherTimer scrollTimer;
        private bool CzyBlokadaPrzerysowania = false;
        private double WHEEL_ScaleXBefor;
        private double WHEEL_ScaleYBefor;
        private Point WHEEL_cursorPositionOnCanvas;
        private Point WHEEL_cursorPositionInScrollViewer;
        private double WHEEL_scale;

        /// <summary>
        /// The new scale is clamped, e.g. 9000 * 1.3 = 11700 becomes 10000. After an immediate
        /// redraw the view scrolls so the spot under the cursor stays under it.
        /// </summary>
        private void ScrollTimer_Tick(object sender, EventArgs e)
        {
            scrollTimer.Stop();
            double newScaleX = ScaleX * WHEEL_scale;
            double newScaleY = ScaleY * WHEEL_scale;

            newScaleX = newScaleX > ScaleXMax ? ScaleXMax : newScaleX;
            newScaleY = newScaleY > ScaleYMax ? ScaleYMax : newScaleY;

            newScaleX = newScaleX < ScaleXMin ? ScaleXMin : newScaleX;
            newScaleY = newScaleY < ScaleYMin ? ScaleYMin : newScaleY;

            ScaleX = newScaleX;
            ScaleY = newScaleY;

            DrawChart();

            // Canvas size scales with 1/scale, so a canvas coordinate grows by before/new.
            // Example: cursor at canvas x 1000 zooming from 1000 to 700 gives about 1428.6; with
            // the cursor 300 px into the viewport, the offset is about 1128.6. The whole
            // coordinate is scaled, margins included.
            double x = WHEEL_cursorPositionOnCanvas.X * (WHEEL_ScaleXBefor / newScaleX) - WHEEL_cursorPositionInScrollViewer.X;
            double y = WHEEL_cursorPositionOnCanvas.Y * (WHEEL_ScaleYBefor / newScaleY) - WHEEL_cursorPositionInScrollViewer.Y;

            scrolViewer.ScrollToHorizontalOffset(x);
            scrolViewer.ScrollToVerticalOffset(y);
            CzyBlokadaPrzerysowania = false;
        }

        /// <summary>
        /// Handle to the drawn grade polyline so it can be removed without clearing the canvas.
        /// </summary>
        Polyline orangePolyline = null;
        private int licznik_LSTlstPktPolyline = 0;
        /// <summary>
        /// Removes the previous grade line, grips and slope labels, then normalises lstPktPolyline
        /// in place: sort, round, drop duplicate stations and thin closer than 3 m. Points dropped
        /// here are gone from the working list. With fewer than two points it stops after the
        /// removal, leaving nothing drawn and AOver unchanged. Grips are drawn first so their
        /// indexes match the list.
        /// </summary>
        private void UporzadkujIPrzerysujPolylinieNiweletyZeSpadkami()
        {
            canvas.Children.Remove(orangePolyline);

            foreach (Rectangle wycinarka in LstGrayRectangle)
            {
                canvas.Children.Remove(wycinarka);
            }
            foreach (TextBlock txt in textBlocks)
            {
                canvas.Children.Remove(txt);
            }
            LstGrayRectangle.Clear();
            textBlocks.Clear();



            if (lstPktPolyline.Count < 2) { return; }

            RoundOffAndSortLstPktPolyline();
            lstPktPolyline = FiltrujListe(lstPktPolyline, 3);

            if (lstPktPolyline.Count < 2) { return; }


            CanvasDrawer.DrawRectangleOnCanvas(canvas, lstPktPolyline, DN.XStart, DN.YStart, (int)canvas.Height,
                                     PixMarginOffsetLeft, PixMarginOffsetBottom, PixMarginOffset, ScaleX,
                                     ScaleY, Brushes.Magenta, BRec, LstGrayRectangle);


            orangePolyline = CanvasDrawer.DrawPolylineOnCanvas(canvas, lstPktPolyline, DN.XStart, DN.YStart, (int)canvas.Height,
                                     PixMarginOffsetLeft, PixMarginOffsetBottom, ScaleX, ScaleY, Brushes.Magenta);


            CanvasDrawer.DrawLongitudinalDrops(canvas, lstPktPolyline, DN.XStart, DN.YStart, (int)canvas.Height,
                                    PixMarginOffsetLeft, PixMarginOffsetBottom, ScaleX,
                                    ScaleY, Brushes.Magenta, textBlocks, TextHight, TextHight);


            // Net area in square metres between grade line and terrain over their shared station
            // range; see ObliczPolePowierzchni.
            double odjPowierzchni_m2 = ObliczPolePowierzchni();

            AOver = $"{odjPowierzchni_m2:F0}" + " m2";

            // Re-attaches the hover handler that the left-click path detaches.
            canvas.MouseMove += CanDrawing_MouseMove_NotDown;


        }


        /// <summary>
        /// The first call stores the starting list. Later calls compare with the snapshot at the
        /// current index and, if different, insert a copy right after it and move the index there.
        /// Entries beyond the index stay: with [A, B, C] at index 0, a new state D gives [A, D, B,
        /// C] at index 1.
        /// </summary>
        private void ZAPISZ_STAN_lstPktPolyline()
        {
            if (LSTlstPktPolyline.Count == 0)
            {
                List<(double, double, double)> la = lstPktPolyline.ToList();
                LSTlstPktPolyline.Add(la);
            }
            else
            {
                List<(double, double, double)> lb = LSTlstPktPolyline[licznik_LSTlstPktPolyline];
                List<(double, double, double)> lc = lstPktPolyline.ToList();

                if (!lb.SequenceEqual(lc))
                {

                    licznik_LSTlstPktPolyline += 1;
                    LSTlstPktPolyline.Insert(licznik_LSTlstPktPolyline, lc);
                }
            }


        }

        /// <summary>
        /// Steps back one snapshot, stopping at 0. The copy keeps later edits from changing the
        /// stored snapshot, and no new snapshot is taken here.
        /// </summary>
        private void COFNIJ_lstPktPolyline()
        {

            licznik_LSTlstPktPolyline -= 1;
            if (licznik_LSTlstPktPolyline < 0) { licznik_LSTlstPktPolyline = 0; }

            lstPktPolyline = LSTlstPktPolyline[licznik_LSTlstPktPolyline].ToList();

            UporzadkujIPrzerysujPolylinieNiweletyZeSpadkami();

        }

        /// <summary>
        /// Steps forward one snapshot, stopping at the last entry, using a copy as in undo.
        /// </summary>
        private void COFNIJ_W_PRZOD_lstPktPolyline()
        {

            licznik_LSTlstPktPolyline += 1;
            if (licznik_LSTlstPktPolyline > LSTlstPktPolyline.Count - 1) { licznik_LSTlstPktPolyline = LSTlstPktPolyline.Count - 1; }

            lstPktPolyline = LSTlstPktPolyline[licznik_LSTlstPktPolyline].ToList();

            UporzadkujIPrzerysujPolylinieNiweletyZeSpadkami();

        }

        /// <summary>
        /// Sorting first lets the duplicate check compare only with the last kept point. Rounding
        /// does not change the order. Example: stations 100.04 and 100.02 both round to 100.0, and
        /// the second is dropped.
        /// </summary>
        private void RoundOffAndSortLstPktPolyline()
        {
            // Sort based on X coordinate
            lstPktPolyline.Sort((a, b) => a.Item1.CompareTo(b.Item1));

            // Round X to 0.1 and Y to 0.01, drop duplicate X
            lstPktPolyline = lstPktPolyline
                .Select(p => (Math.Round(p.Item1 * 10) / 10, Math.Round(p.Item2 * 100) / 100, p.Item3))
                .Aggregate(new List<(double, double, double)>(), (acc, curr) =>
                {
                    if (!acc.Any() || Math.Abs(acc.Last().Item1 - curr.Item1) > 0.0001)
                        acc.Add(curr);
                    return acc;
                });
        }

        /// <summary>
        /// Scans grips in order and returns the first whose centre lies within BRec px of the
        /// cursor, giving its index in numer. On a miss numer ends equal to the grip count, and
        /// callers use it only when true.
        /// </summary>
        private bool MouseIsOverGrip(Point mouse_pt, out int numer)
        {
            int min_dist = BRec;

            numer = 0;
            foreach (Rectangle wycinarka in LstGrayRectangle)
            {
                double x = Canvas.GetLeft(wycinarka) + BRec / 2;
                double y = Canvas.GetTop(wycinarka) + BRec / 2;

                Point point = new Point(x, y);

                double distance_squared = FindDistanceToPointSquared(mouse_pt, point);
                if (distance_squared < min_dist)
                {

                    return true;
                }
                numer += 1;
            }
            return false;
        }

        /// <summary>
        /// Despite the name, returns the Euclidean distance (square root taken) truncated to int:
        /// offsets (3, 4) give 5.
        /// </summary>
        private int FindDistanceToPointSquared(Point mouse_pt, Point point)
        {
            return (int)Math.Sqrt(Math.Pow(mouse_pt.X - point.X, 2) + Math.Pow(mouse_pt.Y - point.Y, 2));

        }

        /// <summary>
        /// The clicked pixel is converted to metres and the station clamped to [XStart, XEnd]. The
        /// point is rejected with a bubble if any existing point has the same coordinates or a
        /// station less than 1 m away (the difference is truncated to int). Otherwise it is added
        /// with RLukuPionowego as its third item. The 3 m thinning in the following redraw can
        /// still drop it or a neighbour: with points at 100 and a click at 102, the later station,
        /// 102, is removed.
        /// </summary>
        private void DodajPunktDoPoliliniiii(Point location)
        {

            var (CoordinateXInMeters, CoordinateYInMeters) = Przeliczanie.CoordinatesPixelsToMeters(location.X, location.Y,
                                                                                                     DN.XStart, DN.YStart,
                                                                                                     ScaleX, ScaleY,
                                                                                                     PixMarginOffsetLeft, PixMarginOffsetBottom,
                                                                                                     (int)canvas.Height);


            var pkt = (CoordinateXInMeters, CoordinateYInMeters);


            if (pkt.Item1 < DN.XStart) { pkt.Item1 = DN.XStart; }
            if (pkt.Item1 > DN.XEnd) { pkt.Item1 = DN.XEnd; }

            // The truncation in FindDistanceXToPoint means 0.9 m counts as 0 and is rejected,
            // while 1.0 m counts as 1 and passes.
            var test = lstPktPolyline.Where(ppp => ppp.Item1 == pkt.Item1 && ppp.Item2 == pkt.Item2 ||
                                                  FindDistanceXToPoint(ppp, pkt) < 1).ToList();

            if (test.Count == 0)
            {
                lstPktPolyline.Add((pkt.Item1, pkt.Item2, RLukuPionowego));
                lstPktPolyline = lstPktPolyline.OrderBy(o => o.Item1).ToList();
            }
            else
            {
                // The one-second bubble appears at the click position.
                PokazChmurke(canvas, "wskazany punkt jest za blisko innego", new Point(location.X, location.Y), 1, Brushes.Magenta, 0.85, 12);
            }
        }



        /// <summary>
        /// Adds a rounded message box to the canvas at the given pixel position. After czasSekundy
        /// it fades opacity from 1 to 0 over 0.5 s and then removes itself; the default background
        /// is DodgerBlue when no brush is given.
        /// </summary>
        public void PokazChmurke(Canvas canvas, string komunikat, Point pozycja,
                         double czasSekundy = 3, Brush kolorTla = null,
                         double przezroczystosc = 0.9, double rozmiarCzcionki = 14)
        {
            var chmurka = new Border
            {
                Background = kolorTla ?? new SolidColorBrush(Color.FromRgb(30, 144, 255)), // DodgerBlue
                Opacity = przezroczystosc,
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(10),
                Child = new TextBlock
                {
                    Text = komunikat,
                    FontSize = rozmiarCzcionki,
                    Foreground = Brushes.White
                }
            };

            Canvas.SetLeft(chmurka, pozycja.X);
            Canvas.SetTop(chmurka, pozycja.Y);
            canvas.Children.Add(chmurka);

            var timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(czasSekundy)
            };

            timer.Tick += (s, e) =>
            {
                timer.Stop();
                var anim = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.5)));
                anim.Completed += (s2, e2) => canvas.Children.Remove(chmurka);
                chmurka.BeginAnimation(UIElement.OpacityProperty, anim);
            };

            timer.Start();
        }

        /// <summary>
        /// Panning starts here. Positions are taken relative to the window, not the canvas, because
        /// the canvas moves under the cursor while scrolling.
        /// </summary>
        private void canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle)
            {
                _lastMiddleClickPoint = e.GetPosition(this);
                _isPanning = true;
                canvas.CaptureMouse();
            }
        }

        private Point _lastMiddleClickPoint;

        /// <summary>
        /// The coordinate readout updates on every move. While panning, the scroll offsets move
        /// opposite to the mouse, so dragging 30 px right lowers HorizontalOffset by 30 and the
        /// content follows the cursor.
        /// </summary>
        private void canvas_MouseMove(object sender, MouseEventArgs e)
        {
            SetCoordinates(e.GetPosition(canvas));
            if (_isPanning && e.MiddleButton == MouseButtonState.Pressed)
            {
                Point currentPoint = e.GetPosition(this);
                Vector diff = currentPoint - _lastMiddleClickPoint;

                double newHorizontalOffset = scrolViewer.HorizontalOffset - diff.X;
                double newVerticalOffset = scrolViewer.VerticalOffset - diff.Y;

                scrolViewer.ScrollToHorizontalOffset(newHorizontalOffset);
                scrolViewer.ScrollToVerticalOffset(newVerticalOffset);

                _lastMiddleClickPoint = currentPoint;

            }
        }

        /// <summary>
        /// Ends panning and releases the capture taken on middle press.
        /// </summary>
        private void canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle)
            {
                _isPanning = false;
                canvas.ReleaseMouseCapture();

            }
        }

        private bool _isPanning;

        private string pathCSV;

        /// <summary>
        /// Preview events arrive before canvas_MouseDown, so fit-to-view runs and panning still
        /// starts for the same press.
        /// </summary>
        private void canvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            if (e.ChangedButton == MouseButton.Middle)
            {
                DateTime now = DateTime.Now;
                if ((now - _lastMiddleClickTime) < _doubleClickThreshold)
                {
                    // To zdarzenie nastąpiło w wyniku podwójnego kliknięcia
                    PokazCalyWykres();
                }
                _lastMiddleClickTime = now;
            }


        }

        /// <summary>
        /// Picks scales that fit the whole station and elevation ranges into the viewport minus
        /// margins. Example: a 500 m range converts to about 1,889,764 px at scale 1; a 900 px
        /// usable width gives about 2099.7, truncated to 2099. That value also becomes ScaleXMax,
        /// so wheel zoom cannot go out past the fitted view. A non-positive usable size keeps the
        /// current maximum.
        /// </summary>
        private void PokazCalyWykres()
        {
            // Obliczenia odległości

            double distanceX_meters = DN.XEnd - DN.XStart;
            double distanceY_meters = DN.YEnd - DN.YStart;

            double distanceX_pixels = DpiHelper.MillimetersToPixels(distanceX_meters * 1000);
            double distanceY_pixels = DpiHelper.MillimetersToPixels(distanceY_meters * 1000);



            // Rozmiar dostępny w ScrollViewer (w jednostkach logicznych)
            double viewportWidth_logical = scrolViewer.ActualWidth - PixMarginOffsetLeft - PixMarginOffset;
            double viewportHeight_logical = scrolViewer.ActualHeight - PixMarginOffsetBottom - PixMarginOffsetTop;
            // Skala zapewniająca wyświetlenie pełnej odległości w dostępnym obszarze
            double newScaleX = ScaleXMax;
            if (viewportWidth_logical > 0)
            {
                newScaleX = distanceX_pixels / viewportWidth_logical;
            }

            double newScaleY = ScaleYMax;
            if (viewportHeight_logical > 0)
            {
                newScaleY = distanceY_pixels / viewportHeight_logical;
            }

            ScaleXMax = (int)newScaleX;
            ScaleYMax = (int)newScaleY;

            // These setters schedule the redraw; centring below uses the canvas size from before
            // that redraw.
            ScaleX = ScaleXMax;
            ScaleY = ScaleYMax;


            CenterScrollViewerOnCanvas();
        }




        /// <summary>
        /// Scrolls so the centre of the canvas is in the middle of the viewport, using the canvas
        /// size as last measured by layout.
        /// </summary>
        private void CenterScrollViewerOnCanvas()
        {
            if (canvas != null && scrolViewer != null)
            {
                // Obliczenie środka canvas
                double horizontalOffset = (canvas.ActualWidth - scrolViewer.ViewportWidth) / 2;
                double verticalOffset = (canvas.ActualHeight - scrolViewer.ViewportHeight) / 2;

                // Ustawienie przesunięcia ScrollViewer
                scrolViewer.ScrollToHorizontalOffset(horizontalOffset);
                scrolViewer.ScrollToVerticalOffset(verticalOffset);
            }
        }

        private void GBZoomAll_Click(object sender, RoutedEventArgs e)
        {
            PokazCalyWykres();
        }

        private void GBHelp_Click(object sender, RoutedEventArgs e)
        {
            // Setting Owner makes the dialog's CenterOwner placement centre it on this window.
            HelpWindow help_wnd = new HelpWindow { Owner = this };
            help_wnd.ShowDialog();
        }



        /// <summary>
        /// Saves settings, then sets the third item of the first and last points to 0 and keeps the
        /// others. The working list becomes DN.NIWELETA and is written to the same file path it was
        /// read from before the window closes.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            ZapiszUstawienia();


            lstPktPolyline = lstPktPolyline
                            .Select((pkt, index) =>
                                index == 0 || index == lstPktPolyline.Count - 1
                                    ? (pkt.Item1, pkt.Item2, 0.0)
                                    : (pkt.Item1, pkt.Item2, pkt.Item3))
                            .ToList();

            DN.NIWELETA = lstPktPolyline;


            CsvHandler.ZapiszCsv(pathCSV, DN);
            this.Close();

        }

        /// <summary>
        /// Closes without writing, discarding all edits and settings changes.
        /// </summary>
        private void Anuluj_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Fitting is queued at ApplicationIdle so it runs after layout has applied the new window
        /// size.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized || this.WindowState == WindowState.Normal)
            {
                // Rysowanie wykresu po zakończeniu zmiany rozmiaru
                this.Dispatcher.BeginInvoke(new Action(() => PokazCalyWykres()), DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// Absolute station difference truncated to int, so any gap under 1 m gives 0.
        /// </summary>
        private int FindDistanceXToPoint((double, double) mouse_pt, (double, double) point)
        {
            return (int)Math.Abs(mouse_pt.Item1 - point.Item1);


        }

        private int FindDistanceXToPoint((double, double, double) mouse_pt, (double, double) point)
        {
            return (int)Math.Abs(mouse_pt.Item1 - point.Item1);


        }

        /// <summary>
        /// Uses left-rectangle sums with 1000 steps over the stations both lists cover and returns
        /// grade area minus terrain area. Example: grade at 101 m and terrain at 100 m over 0 to
        /// 200 m give 20200 - 20000 = 200. With no overlap the loop does not run and the result is
        /// 0. Min and Max throw InvalidOperationException on an empty terrain list.
        /// </summary>
        public double ObliczPolePowierzchni()
        {
            // Określenie przedział x, w którym wzywamy funkcje Interpoluj
            double minX1 = lstPktPolyline.Min(p => p.Item1);
            double maxX1 = lstPktPolyline.Max(p => p.Item1);
            double minX2 = DN.TEREN.Min(p => p.Item1);
            double maxX2 = DN.TEREN.Max(p => p.Item1);

            double minX = Math.Max(minX1, minX2);
            double maxX = Math.Min(maxX1, maxX2);

            // Obliczenie pola pod wykresami
            double wynik = 0;
            double wynik2 = 0;
            double deltaX = (maxX - minX) / 1000; // Krok, który określa dokładność obliczeń
            for (double x = minX; x < maxX; x += deltaX)
            {

                double y1 = Interpoluj(lstPktPolyline, x);
                double y2 = Interpoluj(DN.TEREN, x);


                wynik += deltaX * y1;
                wynik2 += deltaX * y2;

            }

            return wynik - wynik2;
        }

        /// <summary>
        /// Linear interpolation on the first segment whose station range contains x; the list must
        /// be sorted by station. Outside all segments it returns 0.
        /// </summary>
        private double Interpoluj(List<(double, double, double)> lista, double x)
        {
            for (int i = 0; i < lista.Count - 1; i++)
            {
                var punktA = lista[i];
                var punktB = lista[i + 1];

                if (x >= punktA.Item1 && x <= punktB.Item1)
                {
                    // Połączenie punktA i punktB prostą
                    double y = punktA.Item2 + (x - punktA.Item1) * (punktB.Item2 - punktA.Item2) / (punktB.Item1 - punktA.Item1);
                    return y;
                }
            }

            return 0;
        }

        /// <summary>
        /// Same interpolation for two-field lists such as the terrain.
        /// </summary>
        private double Interpoluj(List<(double, double)> lista, double x)
        {
            for (int i = 0; i < lista.Count - 1; i++)
            {
                var punktA = lista[i];
                var punktB = lista[i + 1];

                if (x >= punktA.Item1 && x <= punktB.Item1)
                {
                    // Połączenie punktA i punktB prostą
                    double y = punktA.Item2 + (x - punktA.Item1) * (punktB.Item2 - punktA.Item2) / (punktB.Item1 - punktA.Item1);
                    return y;
                }
            }

            return 0;
        }

        /// <summary>
        /// Undo button.
        /// </summary>
        private void GBCofnij_Click(object sender, RoutedEventArgs e)
        {
            COFNIJ_lstPktPolyline();
        }

        /// <summary>
        /// Redo button.
        /// </summary>
        private void GBCofnijWPrzod_Click(object sender, RoutedEventArgs e)
        {
            COFNIJ_W_PRZOD_lstPktPolyline();
        }

        /// <summary>
        /// Keeps the first point and then each point whose station exceeds the last kept station by
        /// more than minOdleglosc, so input must be sorted. Example with 3: stations 0, 2, 4, 5, 8
        /// keep 0, 4 and 8.
        /// </summary>
        public List<(double, double, double)> FiltrujListe(List<(double, double, double)> lstPktPolyline, double minOdleglosc)
        {
            // Tworzenie nowej listy do przechowywania przefiltrowanych punktów
            List<(double, double, double)> filtrowanaLista = new List<(double, double, double)>();

            // Dodawanie pierwszego punktu do filtrowanej listy (niezmienione)
            if (lstPktPolyline.Count > 0)
            {
                filtrowanaLista.Add(lstPktPolyline[0]);
            }

            // Iteracja przez listę od drugiego punktu
            for (int i = 1; i < lstPktPolyline.Count; i++)
            {
                // Obliczanie różnicy odległości względem ostatniego dodanego punktu na filtrowanej liście
                double odleglosc = lstPktPolyline[i].Item1 - filtrowanaLista[filtrowanaLista.Count - 1].Item1;

                // Dodawanie punktu, jeśli odległość jest większa niż minOdleglosc
                if (odleglosc > minOdleglosc)
                {
                    filtrowanaLista.Add(lstPktPolyline[i]);
                }
            }

            return filtrowanaLista;
        }

        /// <summary>
        /// Uses a different registry subkey from the one holding the file path and window position.
        /// RLukuPionowego is stored as an invariant-culture string and TextHight as an integer.
        /// </summary>
        public void ZapiszUstawienia()
        {

            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Draderex\Niweleta"))
            {
                key.SetValue("RLukuPionowego", RLukuPionowego.ToString(CultureInfo.InvariantCulture));
                key.SetValue("TextHight", TextHight);

            }
        }

        /// <summary>
        /// The defaults 250 and 12 apply only when the whole key is missing. If the key exists but
        /// lacks a value, the fallbacks "0" and 0 give RLukuPionowego 0 and TextHight 0.
        /// </summary>
        public void OdczytajUstawienia()
        {

            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Draderex\Niweleta"))
            {
                if (key != null)
                {
                    string RLukuPionowegoStr = key.GetValue("RLukuPionowego", "0").ToString();
                    double.TryParse(RLukuPionowegoStr, NumberStyles.Float, CultureInfo.InvariantCulture, out double d);
                    RLukuPionowego = d;
                    TextHight = (int)key.GetValue("TextHight", 0);

                }
                else
                {
                    RLukuPionowego = 250;
                    TextHight = 12;
                }
            }
        }

    }

}
