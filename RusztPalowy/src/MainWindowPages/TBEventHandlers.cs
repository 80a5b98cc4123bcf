/*
 * Manages one floating TextBox on a 2D canvas, used to edit the value shown by a clicked label.
 * Clicking a label places the box over it and binds its Text to a property of bindingSource. The
 * property is chosen by the Nawigator value and the label's Name. Enter, Tab or losing focus hide
 * the box again. Two shared flags, czyLabelAktywny and czyMyszkaNadAktywnymLabelem, decide whether
 * leaving edit mode hides the box.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace RusztPalowy.MainWindowPages
{
    public class TBEventHandlers
    {
        private TextBox TBNaCanvas;
        private System.Windows.Controls.Canvas myCanvas2D;
        private Nawigator nawigator;
        private object bindingSource;
        private MainWindow myWindow;
        /// <summary>
        /// The constructor calls ustawTBNaCanvas, so the box is already on the canvas, hidden,
        /// before any label is clicked.
        /// </summary>
        public TBEventHandlers(TextBox TBNaCanvas, System.Windows.Controls.Canvas myCanvas2D, Nawigator nawigator, object bindingSource, MainWindow myWindow)
        {
            this.myCanvas2D = myCanvas2D;
            this.nawigator = nawigator;
            this.TBNaCanvas = TBNaCanvas;
            this.bindingSource = bindingSource;
            this.myWindow = myWindow;
            ustawTBNaCanvas();
        }

        public void ustawTBNaCanvas()
        {
            TBNaCanvas.Visibility = Visibility.Hidden;
            TBNaCanvas.HorizontalContentAlignment = HorizontalAlignment.Center;
            TBNaCanvas.VerticalContentAlignment = VerticalAlignment.Center;
            TBNaCanvas.BorderThickness = new Thickness(1);
            TBNaCanvas.Background = kolorAktywnegoTB;
            TBNaCanvas.Padding = new Thickness(10, 2, 10, 2);
            // A UIElement can have only one parent, and adding it again to the same collection
            // throws. Removing first, which does nothing when the box is absent, keeps the Add
            // valid.
            myCanvas2D.Children.Remove(TBNaCanvas);
            myCanvas2D.Children.Add(TBNaCanvas);
            TBNaCanvas.AddHandler(UIElement.LostFocusEvent, new RoutedEventHandler(LostFocusEventTBNaCanvas));
            TBNaCanvas.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(TB_KeyDown));

            TBNaCanvas.AddHandler(UIElement.MouseLeaveEvent, new MouseEventHandler(MouseLeaveEvent));
            TBNaCanvas.AddHandler(UIElement.LostMouseCaptureEvent, new MouseEventHandler(MouseCaptureEvent));
        }
        /// <summary>
        /// Set by a label click and by lost mouse capture. Cleared by mouse leave and by lost
        /// focus.
        /// </summary>
        bool czyMyszkaNadAktywnymLabelem = false;
        public void MouseLeaveEvent(object sender, RoutedEventArgs e)
        {
            czyMyszkaNadAktywnymLabelem = false;
        }
        public void MouseCaptureEvent(object sender, RoutedEventArgs e)
        {
            czyMyszkaNadAktywnymLabelem = true;
        }

        /// <summary>
        /// The box is hidden only when a label is being edited and the mouse is not marked as over
        /// it.
        /// </summary>
        public void WyjscieZEdycjiTBNaCanvas()
        {
            if (czyLabelAktywny && !czyMyszkaNadAktywnymLabelem)
            {
                TBNaCanvas.Visibility = Visibility.Hidden;
            }
        }

        public void LostFocusEventTBNaCanvas(object sender, RoutedEventArgs e)
        {
            // The mouse flag is cleared before the check and the label flag after it, so losing
            // focus always hides the box.
            czyMyszkaNadAktywnymLabelem = false;

            WyjscieZEdycjiTBNaCanvas();
            czyLabelAktywny = false;
        }

        private string NazwaLabelaNaCanvas = "";
        bool czyLabelAktywny = false;
        SolidColorBrush kolorAktywnegoTB = Brushes.LightGray;
        SolidColorBrush kolorNieaktywnegoTB = Brushes.DarkGray;

        /// <summary>
        /// Overlays the box exactly on the clicked label, at the label's Canvas left and top and
        /// with its actual width.
        /// </summary>
        public void LabelClick(object sender, RoutedEventArgs e)
        {
            czyMyszkaNadAktywnymLabelem = true;
            czyLabelAktywny = true;

            Label label = (Label)sender;
            double l = Canvas.GetLeft(label);
            double t = Canvas.GetTop(label);
            double w = label.ActualWidth;

            TBNaCanvas.Visibility = Visibility.Visible;
            Canvas.SetLeft(TBNaCanvas, l);
            Canvas.SetTop(TBNaCanvas, t);
            TBNaCanvas.Width = w;

            NazwaLabelaNaCanvas = label.Name;

            var Binding = new Binding();

            // The `as` casts give null when bindingSource is of another type, and the binding then
            // has no source object.
            switch (nawigator)
            {
                case Nawigator.PlytaFund:

                    Binding.Source = bindingSource as Podpora.PlytaFund;
                    switch (NazwaLabelaNaCanvas)
                    {
                        case "B": Binding.Path = new PropertyPath("B"); break;
                        case "L": Binding.Path = new PropertyPath("L"); break;
                        // Greek and abbreviated label names map to properties with different
                        // names, for example α binds to fundAngle.
                        case "α": Binding.Path = new PropertyPath("fundAngle"); break;
                        case "cLB": Binding.Path = new PropertyPath("cL_B"); break;
                        case "cLL": Binding.Path = new PropertyPath("cL_L"); break;
                        case "cPB": Binding.Path = new PropertyPath("cP_B"); break;
                        case "cPL": Binding.Path = new PropertyPath("cP_L"); break;
                        default:
                            break;
                    }
                    break;
                case Nawigator.Obciazenia:

                    Binding.Source = bindingSource as ManagerPrzypObc;
                    switch (NazwaLabelaNaCanvas)
                    {
                        case "B": Binding.Path = new PropertyPath("B"); break;
                        case "H": Binding.Path = new PropertyPath("H"); break;
                        case "B0": Binding.Path = new PropertyPath("B0"); break;
                        case "H0": Binding.Path = new PropertyPath("H0"); break;
                        case "ɣ": Binding.Path = new PropertyPath("angle"); break;
                        case "S": Binding.Path = new PropertyPath("S"); break;
                        case "yd1": Binding.Path = new PropertyPath("soil1yd"); break;
                        case "yg1": Binding.Path = new PropertyPath("soil1yg"); break;
                        case "yd2": Binding.Path = new PropertyPath("soil2yd"); break;
                        case "yg2": Binding.Path = new PropertyPath("soil2yg"); break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            // TextBox.Text binds two-way by default, and WPF rejects a two-way binding with no
            // Path. When no label name matched, the binding is made one-way.
            if (Binding.Path == null) Binding.Mode = BindingMode.OneWay;
            TBNaCanvas.SetBinding(TextBox.TextProperty, Binding);

            // The text is selected before focusing, so the first keystroke replaces the old value.
            TBNaCanvas.SelectAll();
            TBNaCanvas.Focus();

            // Places the box above any canvas children with a lower ZIndex.
            Panel.SetZIndex(TBNaCanvas, 10000);
        }
        private void TB_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                    // Keeping AcceptsTab off lets later Tab presses end editing instead of staying
                    // inside the box.
                    TBNaCanvas.AcceptsTab = false;
                    TBNaCanvas.Visibility = Visibility.Hidden;
                    break;
                // Enter, like Tab, only hides the box.
                case Key.Return:
                    TBNaCanvas.Visibility = Visibility.Hidden;
                    break;
                default:
                    break;
            }
        }
    }
}
